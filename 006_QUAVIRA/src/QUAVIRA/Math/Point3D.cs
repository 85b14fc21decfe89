/*
 * Holds a 3D point in double precision with the same affine arithmetic as Point2D, and also serves
 * as the smallest IBounds3D: its only corner is itself, its length and volume are 0, and
 * transforming it through a Matrix4D divides by the resulting weight. GetExpandedBounds turns the
 * point into a cube when bounds with extent are needed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace QUAVIRA.Math
{
    /// <summary>
    /// 3D point with double precision coordinates.
    /// </summary>
    [Serializable]
    public struct Point3D : IEquatable<Point3D>, IBounds3D
    {
        public static readonly Point3D Zero = new Point3D(0, 0, 0);
        public static readonly Point3D Origin = Zero;
        public static readonly Point3D NaN = new Point3D(double.NaN, double.NaN, double.NaN);
        /// <summary>
        /// A shared zero-length array, so callers that need an empty result need not allocate one.
        /// </summary>
        public static readonly Point3D[] EmptyArray = new Point3D[0];

        public double X;
        public double Y;
        public double Z;

        public Point3D(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public Point3D(Vector3D v)
        {
            X = v.X;
            Y = v.Y;
            Z = v.Z;
        }

        /// <summary>
        /// Lifts a plane point to the given height; the implicit conversion from Point2D uses Z 0
        /// instead.
        /// </summary>
        public Point3D(Point2D p, double z)
        {
            X = p.X;
            Y = p.Y;
            Z = z;
        }

        /// <summary>
        /// w * p1 + (1 - w) * p2: w = 1 gives p1, w = 0 gives p2.
        /// </summary>
        public static Point3D GetWeighted(Point3D p1, Point3D p2, double w)
        {
            // Example: p1 = (2, 0, 4), p2 = (0, 2, 0) and w = 0.5 give (1, 1, 2), the midpoint.
            double v = 1.0 - w;
            return new Point3D(w * p1.X + v * p2.X, w * p1.Y + v * p2.Y, w * p1.Z + v * p2.Z);
        }

        public static bool AreApproxEqual(Point3D a, Point3D b, double tolerance)
        {
            // A per-axis inclusive check, so the accepted region is a cube; IsInside below
            // compares the length of the difference instead.
            return System.Math.Abs(a.X - b.X) <= tolerance && System.Math.Abs(a.Y - b.Y) <= tolerance &&
                System.Math.Abs(a.Z - b.Z) <= tolerance;
        }

        public static bool AreApproxEqual(Point3D a, Point3D b)
        {
            return AreApproxEqual(a, b, 1e-8);
        }

        void IBounds3D.CollectCorners(IList<Point3D> points)
        {
            points.Add(this);
        }

        void IBounds3D.CollectCorners(List<Point3D> points)
        {
            points.Add(this);
        }

        void IBounds3D.CollectCorners(Matrix4D transform, IList<Point3D> points)
        {
            // Matrix4D.Transform divides by the resulting weight, so a projective matrix moves the
            // corner as well.
            points.Add(transform.Transform(this));
        }

        void IBounds3D.CollectCorners(Action<Point3D> addPoint)
        {
            addPoint(this);
        }

        void IBounds3D.CollectCorners(Matrix4D transform, Action<Point3D> addPoint)
        {
            addPoint(transform.Transform(this));
        }

        IList<Point3D> IBounds3D.GetCorners()
        {
            // A new one-element array is built on each call.
            return new Point3D[] { this };
        }

        double IBounds3D.GetLength()
        {
            return 0;
        }

        IBounds3D IBounds3D.GetTransformedBounds(Matrix4D transform)
        {
            // The transformed point is boxed as the new bounds, so a point stays a point under any
            // transform.
            return transform.Transform(this);
        }

        double IBounds3D.GetVolume()
        {
            return 0;
        }

        bool IBounds3D.IsInside(Point3D point, double precision)
        {
            // Inside when the length of the vector from this point to point is at most precision;
            // with precision 0 only an exactly equal point counts.
            return (point - this).GetLength() <= precision;
        }

        Point3D IBounds3D.UnspecifiedCornerPosition
        {
            get { return this; }
        }

        /// <summary>
        /// The cube around the point reaching delta to every side.
        /// </summary>
        public IBounds3D GetExpandedBounds(double delta)
        {
            // The corner passed is this point minus delta on every axis, with axis vectors of
            // length 2 * delta; for (1, 1, 1) and delta 0.5 that is corner (0.5, 0.5, 0.5) with
            // edges of length 1, reaching (1.5, 1.5, 1.5).
            return new QUAVIRA.Math.Geometry.OrientedBox3D(this - new Vector3D(delta, delta, delta),
                new Vector3D(2 * delta, 0, 0), new Vector3D(0, 2 * delta, 0), new Vector3D(0, 0, 2 * delta));
        }

        public static Point3D operator +(Point3D p, Vector3D v)
        {
            return new Point3D(p.X + v.X, p.Y + v.Y, p.Z + v.Z);
        }

        public static Point3D operator -(Point3D p, Vector3D v)
        {
            return new Point3D(p.X - v.X, p.Y - v.Y, p.Z - v.Z);
        }

        public static Vector3D operator -(Point3D p, Point3D q)
        {
            return new Vector3D(p.X - q.X, p.Y - q.Y, p.Z - q.Z);
        }

        public static Point3D operator -(Point3D p)
        {
            return new Point3D(-p.X, -p.Y, -p.Z);
        }

        public static Point3D operator *(Point3D p, double s)
        {
            return new Point3D(p.X * s, p.Y * s, p.Z * s);
        }

        public static Point3D operator *(double s, Point3D p)
        {
            return new Point3D(p.X * s, p.Y * s, p.Z * s);
        }

        public static Point3D operator /(Point3D p, double s)
        {
            return new Point3D(p.X / s, p.Y / s, p.Z / s);
        }

        public static bool operator ==(Point3D p, Point3D q)
        {
            // Double == makes NaN unequal to itself, so Point3D.NaN == Point3D.NaN is false,
            // whereas Equals below uses double.Equals and reports true.
            return p.X == q.X && p.Y == q.Y && p.Z == q.Z;
        }

        public static bool operator !=(Point3D p, Point3D q)
        {
            return !(p == q);
        }

        public static explicit operator Vector3D(Point3D p)
        {
            return new Vector3D(p.X, p.Y, p.Z);
        }

        /// <summary>
        /// Drops Z.
        /// </summary>
        public static explicit operator System.Drawing.PointF(Point3D p)
        {
            return new System.Drawing.PointF((float)p.X, (float)p.Y);
        }

        public static explicit operator Point2D(Point3D p)
        {
            // Drops Z without any projection; Matrix4D.TransformTo2D relies on this cast.
            return new Point2D(p.X, p.Y);
        }

        public bool Equals(Point3D other)
        {
            return X.Equals(other.X) && Y.Equals(other.Y) && Z.Equals(other.Z);
        }

        public override bool Equals(object obj)
        {
            return obj is Point3D && Equals((Point3D)obj);
        }

        public override int GetHashCode()
        {
            return X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919);
        }

        public override string ToString()
        {
            return Point2D.Format(X, Y, Z);
        }
    }
}
