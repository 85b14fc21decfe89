/*
 * Holds a plane point in double precision with the arithmetic of an affine point: subtracting two
 * points gives a Vector2D, adding a vector moves the point, and scaling works about the origin.
 * Conversions lead to Vector2D, to Vector4D with weight 1, to GDI+ PointF and, implicitly, to
 * Point3D with Z 0, so a Point2D can go wherever a Point3D is expected. Format writes
 * invariant-culture text that Parse reads back, and the 3D point and matrix types use it for their
 * ToString too.
 */
using System;
using System.Globalization;

namespace QUAVIRA.Math
{
    /// <summary>
    /// 2D point with double precision coordinates.
    /// </summary>
    [Serializable]
    public struct Point2D : IEquatable<Point2D>
    {
        public static readonly Point2D Zero = new Point2D(0, 0);
        public static readonly Point2D NaN = new Point2D(double.NaN, double.NaN);

        public double X;
        public double Y;

        public Point2D(double x, double y)
        {
            X = x;
            Y = y;
        }

        public Point2D(Point2D p)
        {
            X = p.X;
            Y = p.Y;
        }

        /// <summary>
        /// w * p1 + (1 - w) * p2: w = 1 gives p1, w = 0 gives p2.
        /// </summary>
        public static Point2D GetWeighted(Point2D p1, Point2D p2, double w)
        {
            // Example: p1 = (0, 0), p2 = (4, 8) and w = 0.25 give v = 0.75 and (3, 6); a w outside
            // 0 to 1 extrapolates beyond an end.
            double v = 1.0 - w;
            return new Point2D(w * p1.X + v * p2.X, w * p1.Y + v * p2.Y);
        }

        public static bool AreApproxEqual(Point2D a, Point2D b, double tolerance)
        {
            // Each coordinate is checked on its own with an inclusive bound, so the accepted
            // region is a square, not a circle; a NaN coordinate never passes.
            return System.Math.Abs(a.X - b.X) <= tolerance && System.Math.Abs(a.Y - b.Y) <= tolerance;
        }

        public static bool AreApproxEqual(Point2D a, Point2D b)
        {
            return AreApproxEqual(a, b, 1e-8);
        }

        /// <summary>
        /// Parse the form that <see cref="ToString"/> writes: "x, y" in the invariant culture.
        /// </summary>
        public static Point2D Parse(string s)
        {
            // Trim removes surrounding whitespace, then every leading '(' and trailing ')' is
            // stripped; the invariant culture uses '.' as its decimal point, so the comma can only
            // be the separator, and NumberStyles.Float lets each part carry spaces and an
            // exponent.
            string[] parts = s.Trim().TrimStart('(').TrimEnd(')').Split(',');
            if (parts.Length != 2)
                throw new FormatException("Not a 2D point: " + s);
            return new Point2D(
                double.Parse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture),
                double.Parse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture));
        }

        internal static string Format(params double[] values)
        {
            string[] parts = new string[values.Length];
            for (int i = 0; i < values.Length; i++)
                parts[i] = values[i].ToString("R", CultureInfo.InvariantCulture);
            return string.Join(", ", parts);
        }

        public static Point2D operator +(Point2D p, Vector2D v)
        {
            return new Point2D(p.X + v.X, p.Y + v.Y);
        }

        public static Point2D operator -(Point2D p, Vector2D v)
        {
            return new Point2D(p.X - v.X, p.Y - v.Y);
        }

        public static Vector2D operator -(Point2D p, Point2D q)
        {
            return new Vector2D(p.X - q.X, p.Y - q.Y);
        }

        public static Point2D operator -(Point2D p)
        {
            return new Point2D(-p.X, -p.Y);
        }

        public static Point2D operator *(Point2D p, double s)
        {
            return new Point2D(p.X * s, p.Y * s);
        }

        public static Point2D operator *(double s, Point2D p)
        {
            return new Point2D(p.X * s, p.Y * s);
        }

        public static Point2D operator /(Point2D p, double s)
        {
            return new Point2D(p.X / s, p.Y / s);
        }

        public static bool operator ==(Point2D p, Point2D q)
        {
            // Double == makes NaN unequal to itself, so Point2D.NaN == Point2D.NaN is false, while
            // Equals uses double.Equals and reports true.
            return p.X == q.X && p.Y == q.Y;
        }

        public static bool operator !=(Point2D p, Point2D q)
        {
            return !(p == q);
        }

        public static explicit operator Vector2D(Point2D p)
        {
            return new Vector2D(p.X, p.Y);
        }

        /// <summary>
        /// A 2D point is the 3D point in the plane z = 0.
        /// </summary>
        /// <summary>
        /// The vector from the origin to the point.
        /// </summary>
        public Vector2D ToVector2D()
        {
            return new Vector2D(X, Y);
        }

        public static explicit operator System.Drawing.PointF(Point2D p)
        {
            // Narrowing each coordinate to float can lose precision.
            return new System.Drawing.PointF((float)p.X, (float)p.Y);
        }

        public static explicit operator Point2D(System.Drawing.PointF p)
        {
            return new Point2D(p.X, p.Y);
        }

        /// <summary>
        /// The point in homogeneous coordinates, Z 0 and weight 1.
        /// </summary>
        public static explicit operator Vector4D(Point2D p)
        {
            return new Vector4D(p.X, p.Y, 0, 1);
        }

        public static implicit operator Point3D(Point2D p)
        {
            return new Point3D(p.X, p.Y, 0);
        }

        public bool Equals(Point2D other)
        {
            return X.Equals(other.X) && Y.Equals(other.Y);
        }

        public override bool Equals(object obj)
        {
            return obj is Point2D && Equals((Point2D)obj);
        }

        public override int GetHashCode()
        {
            return X.GetHashCode() ^ (Y.GetHashCode() * 397);
        }

        public override string ToString()
        {
            return Format(X, Y);
        }
    }
}
