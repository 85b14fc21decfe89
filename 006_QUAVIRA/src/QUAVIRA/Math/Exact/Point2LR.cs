/*
 * Defines a point and a vector with LongRational coordinates. Subtract returns the component-wise
 * difference of two points as a vector, and ToPoint2D divides each coordinate out to a double.
 */
using System;
using QUAVIRA.Math;

namespace QUAVIRA.Math.Exact
{
    /// <summary>
    /// 2D point with exact <see cref="LongRational"/> coordinates.
    /// </summary>
    [Serializable]
    public struct Point2LR
    {
        public LongRational X;
        public LongRational Y;

        public Point2LR(LongRational x, LongRational y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// Each component uses LongRational's checked subtraction, so a difference that does not
        /// fit in longs throws OverflowException.
        /// </summary>
        public static Vector2LR Subtract(Point2LR a, Point2LR b)
        {
            return new Vector2LR(a.X - b.X, a.Y - b.Y);
        }

        public Point2D ToPoint2D()
        {
            return new Point2D(X.ToDouble(), Y.ToDouble());
        }
    }

    /// <summary>
    /// 2D vector with exact <see cref="LongRational"/> components.
    /// </summary>
    [Serializable]
    public struct Vector2LR
    {
        public LongRational X;
        public LongRational Y;

        public Vector2LR(LongRational x, LongRational y)
        {
            X = x;
            Y = y;
        }
    }
}
