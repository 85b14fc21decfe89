/*
 * Single-precision counterpart of Vector2D with only arithmetic, length and normalization; an
 * explicit cast narrows a Vector2D into it. Every form of equality here goes through ==.
 */
using System;

namespace QUAVIRA.Math
{
    /// <summary>
    /// Single-precision 2D vector.
    /// </summary>
    [Serializable]
    public struct Vector2F : IEquatable<Vector2F>
    {
        public static readonly Vector2F Zero = new Vector2F(0f, 0f);

        public float X, Y;

        public Vector2F(float x, float y)
        {
            X = x;
            Y = y;
        }

        public static explicit operator Vector2F(Vector2D v)
        {
            // Each component is rounded to the nearest float, keeping about 7 significant digits;
            // magnitudes beyond float range become infinity.
            return new Vector2F((float)v.X, (float)v.Y);
        }

        public float GetLength()
        {
            // The float sum of squares is widened to double for Math.Sqrt, and the root is
            // narrowed back to float.
            return (float)System.Math.Sqrt(X * X + Y * Y);
        }

        /// <summary>
        /// Scale to unit length; the zero vector stays as it is.
        /// </summary>
        public void Normalize()
        {
            float length = GetLength();
            if (length != 0f)
            {
                X /= length;
                Y /= length;
            }
        }

        public static Vector2F operator *(float s, Vector2F v)
        {
            return new Vector2F(s * v.X, s * v.Y);
        }

        public static Vector2F operator *(Vector2F v, float s)
        {
            return new Vector2F(s * v.X, s * v.Y);
        }

        public static Vector2F operator +(Vector2F u, Vector2F v)
        {
            return new Vector2F(u.X + v.X, u.Y + v.Y);
        }

        public static Vector2F operator -(Vector2F u, Vector2F v)
        {
            return new Vector2F(u.X - v.X, u.Y - v.Y);
        }

        public static bool operator ==(Vector2F u, Vector2F v)
        {
            return u.X == v.X && u.Y == v.Y;
        }

        public static bool operator !=(Vector2F u, Vector2F v)
        {
            return !(u == v);
        }

        public bool Equals(Vector2F other)
        {
            // Because this uses ==, a vector with a NaN component is not equal to itself here,
            // unlike Vector2D.Equals.
            return this == other;
        }

        public override bool Equals(object obj)
        {
            return obj is Vector2F && this == (Vector2F)obj;
        }

        public override int GetHashCode()
        {
            // Uses the same 397 multiplier as Vector2D, so swapped components usually hash
            // differently.
            return X.GetHashCode() ^ (Y.GetHashCode() * 397);
        }
    }
}
