using System;

namespace QUAVIRA.Math
{
    /// <summary>
    /// 4D vector: a point in homogeneous coordinates (X, Y, Z, W), W being the weight.
    /// </summary>
    [Serializable]
    public struct Vector4D : IEquatable<Vector4D>
    {
        public static readonly Vector4D Zero = new Vector4D(0, 0, 0, 0);

        public double X;
        public double Y;
        public double Z;
        public double W;

        public Vector4D(double x, double y, double z, double w)
        {
            X = x;
            Y = y;
            Z = z;
            W = w;
        }

        /// <summary>
        /// The point with weight 1.
        /// </summary>
        public Vector4D(Point3D p)
        {
            X = p.X;
            Y = p.Y;
            Z = p.Z;
            W = 1;
        }

        /// <summary>
        /// The homogeneous form of a point with weight w: (w x, w y, w z, w).
        /// </summary>
        public static Vector4D FromWeightedEuclidean(Point3D p, double w)
        {
            return new Vector4D(p.X * w, p.Y * w, p.Z * w, w);
        }

        /// <summary>
        /// The Euclidean point (X / W, Y / W, Z / W).
        /// </summary>
        public Point3D ToPoint3D()
        {
            return new Point3D(X / W, Y / W, Z / W);
        }

        public Point2D ToPoint2D()
        {
            return new Point2D(X / W, Y / W);
        }

        public double GetLengthSquared()
        {
            return X * X + Y * Y + Z * Z + W * W;
        }

        public static double DotProduct(Vector4D u, Vector4D v)
        {
            return u.X * v.X + u.Y * v.Y + u.Z * v.Z + u.W * v.W;
        }

        public static bool AreApproxEqual(Vector4D a, Vector4D b, double tolerance)
        {
            return System.Math.Abs(a.X - b.X) <= tolerance && System.Math.Abs(a.Y - b.Y) <= tolerance &&
                System.Math.Abs(a.Z - b.Z) <= tolerance && System.Math.Abs(a.W - b.W) <= tolerance;
        }

        public static bool AreApproxEqual(Vector4D a, Vector4D b)
        {
            return AreApproxEqual(a, b, 1e-8);
        }

        public static Vector4D operator +(Vector4D u, Vector4D v)
        {
            return new Vector4D(u.X + v.X, u.Y + v.Y, u.Z + v.Z, u.W + v.W);
        }

        public static Vector4D operator -(Vector4D u, Vector4D v)
        {
            return new Vector4D(u.X - v.X, u.Y - v.Y, u.Z - v.Z, u.W - v.W);
        }

        public static Vector4D operator -(Vector4D v)
        {
            return new Vector4D(-v.X, -v.Y, -v.Z, -v.W);
        }

        public static Vector4D operator *(Vector4D v, double s)
        {
            return new Vector4D(v.X * s, v.Y * s, v.Z * s, v.W * s);
        }

        public static Vector4D operator *(double s, Vector4D v)
        {
            return new Vector4D(v.X * s, v.Y * s, v.Z * s, v.W * s);
        }

        public static Vector4D operator /(Vector4D v, double s)
        {
            return new Vector4D(v.X / s, v.Y / s, v.Z / s, v.W / s);
        }

        public static bool operator ==(Vector4D u, Vector4D v)
        {
            return u.X == v.X && u.Y == v.Y && u.Z == v.Z && u.W == v.W;
        }

        public static bool operator !=(Vector4D u, Vector4D v)
        {
            return !(u == v);
        }

        /// <summary>
        /// The Euclidean point, dividing by W.
        /// </summary>
        public static explicit operator Point3D(Vector4D v)
        {
            return v.ToPoint3D();
        }

        /// <summary>
        /// The point with weight 1.
        /// </summary>
        public static implicit operator Vector4D(Point3D p)
        {
            return new Vector4D(p);
        }

        /// <summary>
        /// The direction with weight 0 (so a translation does not act on it).
        /// </summary>
        public static explicit operator Vector4D(Vector3D v)
        {
            return new Vector4D(v.X, v.Y, v.Z, 0);
        }

        /// <summary>
        /// X, Y and Z, the weight dropped.
        /// </summary>
        public static explicit operator Vector3D(Vector4D v)
        {
            return new Vector3D(v.X, v.Y, v.Z);
        }

        /// <summary>
        /// The point moved by the offset (which scales with its weight).
        /// </summary>
        public static Vector4D operator +(Vector4D p, Vector3D offset)
        {
            return new Vector4D(p.X + p.W * offset.X, p.Y + p.W * offset.Y, p.Z + p.W * offset.Z, p.W);
        }

        public static explicit operator Point2D(Vector4D v)
        {
            return v.ToPoint2D();
        }

        public bool Equals(Vector4D other)
        {
            return X.Equals(other.X) && Y.Equals(other.Y) && Z.Equals(other.Z) && W.Equals(other.W);
        }

        public override bool Equals(object obj)
        {
            return obj is Vector4D && Equals((Vector4D)obj);
        }

        public override int GetHashCode()
        {
            return X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919) ^ (W.GetHashCode() * 31);
        }

        public override string ToString()
        {
            return Point2D.Format(X, Y, Z, W);
        }
    }
}
