/*
 * Holds a double-precision 3D offset with the operations of Vector2D plus indexed component access
 * and the 3D cross product. Transformation4D.GetArbitraryCoordSystem and GetWorldToPlaneTransform
 * build their axes from CrossProduct and GetUnit, and GetArbitraryCoordSystem uses YAxis and ZAxis
 * as reference directions. Casts lead to Point3D and, dropping Z, to Vector2D; the cast from
 * Vector2D sets Z to 0. Approximate equality defaults to a per-component tolerance of 1e-8.
 */
using System;

namespace QUAVIRA.Math
{
    /// <summary>
    /// 3D vector with double precision components.
    /// </summary>
    [Serializable]
    public struct Vector3D : IEquatable<Vector3D>
    {
        public static readonly Vector3D Zero = new Vector3D(0, 0, 0);
        public static readonly Vector3D XAxis = new Vector3D(1, 0, 0);
        public static readonly Vector3D YAxis = new Vector3D(0, 1, 0);
        public static readonly Vector3D ZAxis = new Vector3D(0, 0, 1);

        public double X;
        public double Y;
        public double Z;

        public Vector3D(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        /// <summary>
        /// Lifts a 2D vector to the given z, unlike the cast from Vector2D, which always uses 0.
        /// </summary>
        public Vector3D(Vector2D v, double z)
        {
            X = v.X;
            Y = v.Y;
            Z = z;
        }

        /// <summary>
        /// X, Y or Z by index 0, 1 or 2.
        /// </summary>
        public double this[int index]
        {
            get
            {
                // Any other index, negative or 3 and up, throws IndexOutOfRangeException in both
                // accessors, and in that case the setter writes nothing.
                switch (index)
                {
                    case 0: return X;
                    case 1: return Y;
                    case 2: return Z;
                    default: throw new IndexOutOfRangeException();
                }
            }
            set
            {
                switch (index)
                {
                    case 0: X = value; break;
                    case 1: Y = value; break;
                    case 2: Z = value; break;
                    default: throw new IndexOutOfRangeException();
                }
            }
        }

        public double GetLengthSquared()
        {
            return X * X + Y * Y + Z * Z;
        }

        public double GetLength()
        {
            return System.Math.Sqrt(X * X + Y * Y + Z * Z);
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
                Z /= length;
            }
        }

        public Vector3D GetUnit()
        {
            // Assigning a struct copies it, so only the returned vector is normalized.
            Vector3D result = this;
            result.Normalize();
            return result;
        }

        /// <summary>
        /// Unit vector in the XY plane at the given angle (radians) from the X axis.
        /// </summary>
        public static Vector3D FromAngle(double angle)
        {
            return new Vector3D(System.Math.Cos(angle), System.Math.Sin(angle), 0);
        }

        public static double DotProduct(Vector3D u, Vector3D v)
        {
            return u.X * v.X + u.Y * v.Y + u.Z * v.Z;
        }

        /// <summary>
        /// Right-handed: XAxis × YAxis = (0*0 - 0*1, 0*0 - 1*0, 1*1 - 0*0) = (0, 0, 1) = ZAxis.
        /// Swapping the arguments negates the result, and parallel vectors give the zero vector.
        /// </summary>
        public static Vector3D CrossProduct(Vector3D u, Vector3D v)
        {
            return new Vector3D(u.Y * v.Z - u.Z * v.Y, u.Z * v.X - u.X * v.Z, u.X * v.Y - u.Y * v.X);
        }

        /// <summary>
        /// The tolerance bounds each component separately, so the accepted region is a box, not a
        /// sphere.
        /// </summary>
        public static bool AreApproxEqual(Vector3D a, Vector3D b, double tolerance)
        {
            return System.Math.Abs(a.X - b.X) <= tolerance && System.Math.Abs(a.Y - b.Y) <= tolerance &&
                System.Math.Abs(a.Z - b.Z) <= tolerance;
        }

        public static bool AreApproxEqual(Vector3D a, Vector3D b)
        {
            // The tolerance is absolute: near 1e9, where neighbouring doubles are about 1e-7
            // apart, it amounts to exact equality.
            return AreApproxEqual(a, b, 1e-8);
        }

        public static Vector3D operator +(Vector3D u, Vector3D v)
        {
            return new Vector3D(u.X + v.X, u.Y + v.Y, u.Z + v.Z);
        }

        public static Vector3D operator -(Vector3D u, Vector3D v)
        {
            return new Vector3D(u.X - v.X, u.Y - v.Y, u.Z - v.Z);
        }

        public static Vector3D operator -(Vector3D v)
        {
            return new Vector3D(-v.X, -v.Y, -v.Z);
        }

        public static Vector3D operator *(Vector3D v, double s)
        {
            return new Vector3D(v.X * s, v.Y * s, v.Z * s);
        }

        public static Vector3D operator *(double s, Vector3D v)
        {
            return new Vector3D(v.X * s, v.Y * s, v.Z * s);
        }

        public static Vector3D operator /(Vector3D v, double s)
        {
            // Dividing by zero follows IEEE rules and gives infinite or NaN components instead of
            // throwing.
            return new Vector3D(v.X / s, v.Y / s, v.Z / s);
        }

        public static bool operator ==(Vector3D u, Vector3D v)
        {
            return u.X == v.X && u.Y == v.Y && u.Z == v.Z;
        }

        public static bool operator !=(Vector3D u, Vector3D v)
        {
            return !(u == v);
        }

        public static explicit operator Point3D(Vector3D v)
        {
            return new Point3D(v.X, v.Y, v.Z);
        }

        public static explicit operator Vector2D(Vector3D v)
        {
            return new Vector2D(v.X, v.Y);
        }

        public bool Equals(Vector3D other)
        {
            // double.Equals treats NaN as equal to itself, so unlike == this holds for vectors
            // with NaN components.
            return X.Equals(other.X) && Y.Equals(other.Y) && Z.Equals(other.Z);
        }

        public override bool Equals(object obj)
        {
            return obj is Vector3D && Equals((Vector3D)obj);
        }

        public override int GetHashCode()
        {
            // The factors 397 and 7919 weight each component differently, so permuted components
            // usually hash differently.
            return X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919);
        }

        public override string ToString()
        {
            return Point2D.Format(X, Y, Z);
        }
    }
}
