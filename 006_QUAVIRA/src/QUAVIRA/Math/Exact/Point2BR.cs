/*
 * Defines a point and a vector with BigRational coordinates. Subtracting two points yields a
 * vector, and adding a vector to a point yields a point; scaling and the cross product apply to
 * vectors only. ToPoint2D rounds the coordinates to doubles.
 */
using System;
using QUAVIRA.Math;

namespace QUAVIRA.Math.Exact
{
    /// <summary>
    /// 2D point with exact <see cref="BigRational"/> coordinates.
    /// </summary>
    [Serializable]
    public struct Point2BR
    {
        public BigRational X;
        public BigRational Y;

        public Point2BR(BigRational x, BigRational y)
        {
            X = x;
            Y = y;
        }

        public Point2D ToPoint2D()
        {
            return new Point2D(X.ToDouble(), Y.ToDouble());
        }

        public static Point2BR operator +(Point2BR p, Vector2BR v)
        {
            return new Point2BR(p.X + v.X, p.Y + v.Y);
        }

        public static Vector2BR operator -(Point2BR p, Point2BR q)
        {
            return new Vector2BR(p.X - q.X, p.Y - q.Y);
        }
    }

    /// <summary>
    /// 2D vector with exact <see cref="BigRational"/> components.
    /// </summary>
    [Serializable]
    public struct Vector2BR
    {
        public BigRational X;
        public BigRational Y;

        public Vector2BR(BigRational x, BigRational y)
        {
            X = x;
            Y = y;
        }

        public static Vector2BR operator *(BigRational s, Vector2BR v)
        {
            return new Vector2BR(s * v.X, s * v.Y);
        }

        /// <summary>
        /// Example: (1,0) × (0,1) = 1. The result is positive when v lies counterclockwise of u and
        /// zero when the vectors are parallel; Segment2BR uses the zero case to detect parallel and
        /// collinear segments.
        /// </summary>
        public static BigRational CrossProduct(Vector2BR u, Vector2BR v)
        {
            return u.X * v.Y - u.Y * v.X;
        }
    }
}
