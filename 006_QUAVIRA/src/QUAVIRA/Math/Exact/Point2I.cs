/*
 * An integer point with value equality: ==, both Equals overloads and the hash all depend only on
 * X and Y, so equal points behave as the same key in sets and dictionaries.
 */
using System;

namespace QUAVIRA.Math.Exact
{
    /// <summary>
    /// 2D point with integer coordinates.
    /// </summary>
    [Serializable]
    public struct Point2I : IEquatable<Point2I>
    {
        public int X;
        public int Y;

        public Point2I(int x, int y)
        {
            X = x;
            Y = y;
        }

        public static bool operator ==(Point2I a, Point2I b)
        {
            return a.X == b.X && a.Y == b.Y;
        }

        public static bool operator !=(Point2I a, Point2I b)
        {
            return !(a == b);
        }

        public bool Equals(Point2I other)
        {
            return this == other;
        }

        public override bool Equals(object obj)
        {
            return obj is Point2I && this == (Point2I)obj;
        }

        public override int GetHashCode()
        {
            // Multiplying Y by 397 keeps swapped coordinates apart: (1,2) hashes to 795, while
            // (2,1) hashes to 399.
            return X ^ (Y * 397);
        }

        public override string ToString()
        {
            return X + ", " + Y;
        }
    }
}
