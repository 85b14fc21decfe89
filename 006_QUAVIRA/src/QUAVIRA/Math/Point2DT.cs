/*
 * Pairs a Point2D with a tag of type T that can itself interpolate, so tagged points blend as one
 * value; equality compares both parts, hashing only the position.
 */
using System.Collections.Generic;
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
            // Parameter 0 gives this point and 1 gives other, the reverse of Point2D.GetWeighted;
            // from (0, 0) to (10, 0) with 0.3 the position is (3, 0), and the tag gets the same
            // parameter.
            return new Point2DT<T>(Position + parameter * (other.Position - Position),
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

        /// <summary>
        /// Equal when both position and tag are.
        /// </summary>
        public static bool operator ==(Point2DT<T> a, Point2DT<T> b)
        {
            return a.Position == b.Position && EqualityComparer<T>.Default.Equals(a.Tag, b.Tag);
        }

        public static bool operator !=(Point2DT<T> a, Point2DT<T> b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is Point2DT<T> && this == (Point2DT<T>)obj;
        }

        public override int GetHashCode()
        {
            // Points equal under == share a position, so hashing the position alone stays
            // consistent; points differing only by tag collide.
            return Position.GetHashCode();
        }

        public override string ToString()
        {
            return string.Format("{0} {1}", Position, Tag);
        }

        public Point2D Position;
        public T Tag;
    }
}
