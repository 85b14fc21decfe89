using System;

namespace QUAVIRA.Math
{
    /// <summary>
    /// 2x2 matrix: a linear map of the plane acting on column vectors, p' = M p. Mrc is the element
    /// at row r, column c.
    /// </summary>
    [Serializable]
    public struct Matrix2D : IEquatable<Matrix2D>
    {
        public static readonly Matrix2D Identity = new Matrix2D(1, 0, 0, 1);

        public double M00, M01;
        public double M10, M11;

        /// <summary>
        /// Create a matrix from its elements, row after row.
        /// </summary>
        public Matrix2D(double m00, double m01, double m10, double m11)
        {
            M00 = m00; M01 = m01;
            M10 = m10; M11 = m11;
        }

        public static Matrix2D operator *(Matrix2D a, Matrix2D b)
        {
            return new Matrix2D(
                a.M00 * b.M00 + a.M01 * b.M10, a.M00 * b.M01 + a.M01 * b.M11,
                a.M10 * b.M00 + a.M11 * b.M10, a.M10 * b.M01 + a.M11 * b.M11);
        }

        /// <summary>
        /// The same map of the plane z = 0 in space.
        /// </summary>
        public static implicit operator Matrix4D(Matrix2D m)
        {
            return new Matrix4D(
                m.M00, m.M01, 0, 0,
                m.M10, m.M11, 0, 0,
                0, 0, 1, 0,
                0, 0, 0, 1);
        }

        /// <summary>
        /// The same map as a homogeneous transform of the plane.
        /// </summary>
        public static implicit operator Matrix3D(Matrix2D m)
        {
            return new Matrix3D(
                m.M00, m.M01, 0,
                m.M10, m.M11, 0,
                0, 0, 1);
        }

        public Vector2D Transform(Vector2D v)
        {
            return new Vector2D(M00 * v.X + M01 * v.Y, M10 * v.X + M11 * v.Y);
        }

        public Point2D Transform(Point2D p)
        {
            return new Point2D(M00 * p.X + M01 * p.Y, M10 * p.X + M11 * p.Y);
        }

        public double GetDeterminant()
        {
            return M00 * M11 - M01 * M10;
        }

        /// <exception cref="ArithmeticException">The matrix is singular.</exception>
        public Matrix2D GetInverse()
        {
            double det = GetDeterminant();
            if (det == 0)
                throw new ArithmeticException("Matrix is singular and has no inverse.");
            return new Matrix2D(M11 / det, -M01 / det, -M10 / det, M00 / det);
        }

        /// <summary>
        /// The same map as a GDI+ matrix (which acts on row vectors, so its elements run column
        /// after column).
        /// </summary>
        public System.Drawing.Drawing2D.Matrix ToMatrix()
        {
            return new System.Drawing.Drawing2D.Matrix((float)M00, (float)M10, (float)M01, (float)M11, 0f, 0f);
        }

        public bool Equals(Matrix2D o)
        {
            return M00 == o.M00 && M01 == o.M01 && M10 == o.M10 && M11 == o.M11;
        }

        public override bool Equals(object obj)
        {
            return obj is Matrix2D && Equals((Matrix2D)obj);
        }

        public override int GetHashCode()
        {
            return M00.GetHashCode() ^ (M01.GetHashCode() * 31) ^ (M10.GetHashCode() * 17) ^ (M11.GetHashCode() * 397);
        }

        public override string ToString()
        {
            return "(" + Point2D.Format(M00, M01) + "; " + Point2D.Format(M10, M11) + ")";
        }
    }
}
