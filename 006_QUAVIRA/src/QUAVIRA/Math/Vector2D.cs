/*
 * Holds a double-precision 2D offset with component-wise arithmetic, length, normalization, and
 * dot and cross products. GetUnit runs Normalize on a copy, so callers can either change a vector
 * in place or get a new one. CompareAngles orders directions without trigonometry: GetHalf first
 * splits the plane into two halves, then the sign of CrossProduct decides within a half. Casts
 * lead to Point2D and Vector3D, and text output goes through Point2D.Format like the point types.
 */
using System;

namespace QUAVIRA.Math
{
    /// <summary>
    /// 2D vector with double precision components.
    /// </summary>
    [Serializable]
    public struct Vector2D : IEquatable<Vector2D>
    {
        public static readonly Vector2D Zero = new Vector2D(0, 0);
        public static readonly Vector2D XAxis = new Vector2D(1, 0);
        public static readonly Vector2D YAxis = new Vector2D(0, 1);

        public double X;
        public double Y;

        public Vector2D(double x, double y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// Skips the square root of GetLength, which is enough where only the order of lengths
        /// matters.
        /// </summary>
        public double GetLengthSquared()
        {
            return X * X + Y * Y;
        }

        public double GetLength()
        {
            return System.Math.Sqrt(X * X + Y * Y);
        }

        /// <summary>
        /// Normalize this vector to length 1; the zero vector stays as it is.
        /// </summary>
        public void Normalize()
        {
            double length = GetLength();
            if (length != 0)
            {
                X /= length;
                Y /= length;
            }
        }

        public Vector2D GetUnit()
        {
            // Assigning a struct copies it, so Normalize below changes only the result and this
            // vector keeps its length.
            Vector2D result = this;
            result.Normalize();
            return result;
        }

        /// <summary>
        /// Angle from the X axis in radians, in (-pi, pi].
        /// </summary>
        public double GetAngle()
        {
            return System.Math.Atan2(Y, X);
        }

        /// <summary>
        /// Gives a unit vector: angle 0 gives (1, 0), but angle pi gives (-1, tiny nonzero Y)
        /// because the sine of pi is not exact in double.
        /// </summary>
        public static Vector2D FromAngle(double angle)
        {
            return new Vector2D(System.Math.Cos(angle), System.Math.Sin(angle));
        }

        public static double DotProduct(Vector2D u, Vector2D v)
        {
            return u.X * v.X + u.Y * v.Y;
        }

        /// <summary>
        /// Z component of the 3D cross product: positive when v lies counter clockwise of u.
        /// </summary>
        public static double CrossProduct(Vector2D u, Vector2D v)
        {
            return u.X * v.Y - u.Y * v.X;
        }

        /// <summary>
        /// Compare the angles of two vectors measured counter clockwise from the positive X axis
        /// in [0, 2 pi), without trigonometry: negative when a's angle is smaller.
        /// </summary>
        public static int CompareAngles(Vector2D a, Vector2D b)
        {
            // Example: a = (0, 1) is in half 0 and b = (-1, 0) is in half 1, so a sorts first. For
            // a = (1, 0) and b = (0, 1), both in half 0, the cross product is 1, which is
            // positive, so a again sorts first. Within one half two angles differ by less than pi,
            // so the sign of the cross product alone decides. The zero vector falls in half 0 and,
            // with a cross product of 0, compares equal to every vector in that half.
            int qa = GetHalf(a);
            int qb = GetHalf(b);
            if (qa != qb)
                return qa.CompareTo(qb);
            double cross = CrossProduct(a, b);
            return cross > 0 ? -1 : (cross < 0 ? 1 : 0);
        }

        private static int GetHalf(Vector2D v)
        {
            // 0 for angles in [0, pi), 1 for [pi, 2 pi).
            return (v.Y > 0 || (v.Y == 0 && v.X >= 0)) ? 0 : 1;
        }

        /// <summary>
        /// The tolerance applies to each component separately, a square rather than a circle: at
        /// tolerance 0.1, (0, 0) and (0.1, 0.1) count as equal although they are about 0.141 apart.
        /// </summary>
        public static bool AreApproxEqual(Vector2D a, Vector2D b, double tolerance)
        {
            return System.Math.Abs(a.X - b.X) <= tolerance && System.Math.Abs(a.Y - b.Y) <= tolerance;
        }

        public static Vector2D operator +(Vector2D u, Vector2D v)
        {
            return new Vector2D(u.X + v.X, u.Y + v.Y);
        }

        public static Vector2D operator -(Vector2D u, Vector2D v)
        {
            return new Vector2D(u.X - v.X, u.Y - v.Y);
        }

        public static Vector2D operator -(Vector2D v)
        {
            return new Vector2D(-v.X, -v.Y);
        }

        public static Vector2D operator *(Vector2D v, double s)
        {
            return new Vector2D(v.X * s, v.Y * s);
        }

        public static Vector2D operator *(double s, Vector2D v)
        {
            return new Vector2D(v.X * s, v.Y * s);
        }

        public static Vector2D operator /(Vector2D v, double s)
        {
            return new Vector2D(v.X / s, v.Y / s);
        }

        public static bool operator ==(Vector2D u, Vector2D v)
        {
            return u.X == v.X && u.Y == v.Y;
        }

        public static bool operator !=(Vector2D u, Vector2D v)
        {
            return !(u == v);
        }

        public static explicit operator Point2D(Vector2D v)
        {
            return new Point2D(v.X, v.Y);
        }

        public static explicit operator Vector3D(Vector2D v)
        {
            return new Vector3D(v.X, v.Y, 0);
        }

        /// <summary>
        /// double.Equals treats NaN as equal to itself, so unlike == this holds for a vector with
        /// NaN components.
        /// </summary>
        public bool Equals(Vector2D other)
        {
            return X.Equals(other.X) && Y.Equals(other.Y);
        }

        public override bool Equals(object obj)
        {
            return obj is Vector2D && Equals((Vector2D)obj);
        }

        public override int GetHashCode()
        {
            // Plain xor would give (a, b) and (b, a) the same hash; multiplying Y's hash by 397
            // usually separates them.
            return X.GetHashCode() ^ (Y.GetHashCode() * 397);
        }

        public override string ToString()
        {
            return Point2D.Format(X, Y);
        }
    }
}
