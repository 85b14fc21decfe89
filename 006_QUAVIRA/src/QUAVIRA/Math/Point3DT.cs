using System.Runtime.InteropServices;

namespace QUAVIRA.Math
{
    /// <summary>
    /// 3D point with a tag that is interpolated along with the position.
    /// </summary>
    /// <remarks>
    /// QUAVIRA.Cad.Drawing.Point3DT is another type: a point with a fixed uint type, not
    /// interpolated.
    /// </remarks>
    [StructLayout(LayoutKind.Sequential)]
    public struct Point3DT<T> : IInterpolatable<Point3DT<T>>
        where T : IInterpolatable<T>
    {
        public Point3DT(Point3D position, T tag)
        {
            Position = position;
            Tag = tag;
        }

        public Point3DT<T> Interpolate(Point3DT<T> other, double parameter)
        {
            return new Point3DT<T>(Position + parameter * (other.Position - Position),
                Tag.Interpolate(other.Tag, parameter));
        }

        public override string ToString()
        {
            return string.Format("{0} {1}", Position, Tag);
        }

        public Point3D Position;
        public T Tag;
    }
}
