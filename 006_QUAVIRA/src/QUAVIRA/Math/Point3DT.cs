using System.Collections.Generic;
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

        public double X
        {
            get { return Position.X; }
        }

        public double Y
        {
            get { return Position.Y; }
        }

        public double Z
        {
            get { return Position.Z; }
        }

        /// <summary>
        /// Equal when both position and tag are.
        /// </summary>
        public static bool operator ==(Point3DT<T> a, Point3DT<T> b)
        {
            return a.Position == b.Position && EqualityComparer<T>.Default.Equals(a.Tag, b.Tag);
        }

        public static bool operator !=(Point3DT<T> a, Point3DT<T> b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is Point3DT<T> && this == (Point3DT<T>)obj;
        }

        public override int GetHashCode()
        {
            return Position.GetHashCode();
        }

        public override string ToString()
        {
            return string.Format("{0} {1}", Position, Tag);
        }

        public Point3D Position;
        public T Tag;
    }
}
