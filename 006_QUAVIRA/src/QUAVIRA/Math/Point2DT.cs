using System.Runtime.InteropServices;

namespace QUAVIRA.Math
{
    /// <summary>
    /// 2D point with a tag that is interpolated along with the position.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Point2DT<T> : IInterpolatable<Point2DT<T>>
        where T : IInterpolatable<T>
    {
        public Point2DT(Point2D position, T tag)
        {
            Position = position;
            Tag = tag;
        }

        public Point2DT<T> Interpolate(Point2DT<T> other, double parameter)
        {
            return new Point2DT<T>(Position + parameter * (other.Position - Position),
                Tag.Interpolate(other.Tag, parameter));
        }

        public override string ToString()
        {
            return string.Format("{0} {1}", Position, Tag);
        }

        public Point2D Position;
        public T Tag;
    }
}
