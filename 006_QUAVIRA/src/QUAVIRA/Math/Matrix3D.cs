using System;

namespace QUAVIRA.Math
{
    /// <summary>
    /// 3x3 matrix acting on column vectors: p' = M p, so in A * B, B acts first. Mrc is the element
    /// at row r, column c. It serves as a linear map of 3D vectors and as a homogeneous transform
    /// of the plane, with the 2D translation in M02, M12.
    /// </summary>
    [Serializable]
    public struct Matrix3D : IEquatable<Matrix3D>
    {
        public static readonly Matrix3D Identity = new Matrix3D(
            1, 0, 0,
            0, 1, 0,
            0, 0, 1);

        public static readonly Matrix3D Zero = new Matrix3D();

        public double M00, M01, M02;
        public double M10, M11, M12;
        public double M20, M21, M22;

        /// <summary>
        /// Create a matrix from its elements, row after row.
        /// </summary>
        public Matrix3D(
            double m00, double m01, double m02,
            double m10, double m11, double m12,
            double m20, double m21, double m22)
        {
            M00 = m00; M01 = m01; M02 = m02;
            M10 = m10; M11 = m11; M12 = m12;
            M20 = m20; M21 = m21; M22 = m22;
        }

        public static Matrix3D operator *(Matrix3D a, Matrix3D b)
        {
            return new Matrix3D(
                a.M00 * b.M00 + a.M01 * b.M10 + a.M02 * b.M20,
                a.M00 * b.M01 + a.M01 * b.M11 + a.M02 * b.M21,
                a.M00 * b.M02 + a.M01 * b.M12 + a.M02 * b.M22,
                a.M10 * b.M00 + a.M11 * b.M10 + a.M12 * b.M20,
                a.M10 * b.M01 + a.M11 * b.M11 + a.M12 * b.M21,
                a.M10 * b.M02 + a.M11 * b.M12 + a.M12 * b.M22,
                a.M20 * b.M00 + a.M21 * b.M10 + a.M22 * b.M20,
                a.M20 * b.M01 + a.M21 * b.M11 + a.M22 * b.M21,
                a.M20 * b.M02 + a.M21 * b.M12 + a.M22 * b.M22);
        }

        /// <summary>
        /// Every element times <paramref name="s"/>.
        /// </summary>
        public static Matrix3D operator *(Matrix3D m, double s)
        {
            return new Matrix3D(
                m.M00 * s, m.M01 * s, m.M02 * s,
                m.M10 * s, m.M11 * s, m.M12 * s,
                m.M20 * s, m.M21 * s, m.M22 * s);
        }

        public static bool operator ==(Matrix3D a, Matrix3D b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(Matrix3D a, Matrix3D b)
        {
            return !a.Equals(b);
        }

        public Vector3D Transform(Vector3D v)
        {
            return new Vector3D(
                M00 * v.X + M01 * v.Y + M02 * v.Z,
                M10 * v.X + M11 * v.Y + M12 * v.Z,
                M20 * v.X + M21 * v.Y + M22 * v.Z);
        }

        /// <summary>
        /// Transform a point of the plane as (x, y, 1), dividing by the resulting weight.
        /// </summary>
        public Point2D Transform(Point2D p)
        {
            double w = M20 * p.X + M21 * p.Y + M22;
            return new Point2D((M00 * p.X + M01 * p.Y + M02) / w, (M10 * p.X + M11 * p.Y + M12) / w);
        }

        /// <summary>
        /// Transform a direction of the plane: the translation does not act on it.
        /// </summary>
        public Vector2D Transform(Vector2D v)
        {
            return new Vector2D(M00 * v.X + M01 * v.Y, M10 * v.X + M11 * v.Y);
        }

        public double GetDeterminant()
        {
            return M00 * (M11 * M22 - M12 * M21) - M01 * (M10 * M22 - M12 * M20) + M02 * (M10 * M21 - M11 * M20);
        }

        /// <summary>
        /// The inverse matrix, from the adjugate.
        /// </summary>
        /// <exception cref="ArithmeticException">The matrix is singular.</exception>
        public Matrix3D GetInverse()
        {
            double det = GetDeterminant();
            if (det == 0)
                throw new ArithmeticException("Matrix is singular and has no inverse.");
            double f = 1.0 / det;
            return new Matrix3D(
                (M11 * M22 - M12 * M21) * f, (M02 * M21 - M01 * M22) * f, (M01 * M12 - M02 * M11) * f,
                (M12 * M20 - M10 * M22) * f, (M00 * M22 - M02 * M20) * f, (M02 * M10 - M00 * M12) * f,
                (M10 * M21 - M11 * M20) * f, (M01 * M20 - M00 * M21) * f, (M00 * M11 - M01 * M10) * f);
        }

        public bool Equals(Matrix3D o)
        {
            return M00 == o.M00 && M01 == o.M01 && M02 == o.M02 && M10 == o.M10 && M11 == o.M11 && M12 == o.M12 &&
                M20 == o.M20 && M21 == o.M21 && M22 == o.M22;
        }

        public override bool Equals(object obj)
        {
            return obj is Matrix3D && Equals((Matrix3D)obj);
        }

        public override int GetHashCode()
        {
            return M00.GetHashCode() ^ (M11.GetHashCode() * 397) ^ (M22.GetHashCode() * 7919) ^ (M02.GetHashCode() * 31) ^
                (M12.GetHashCode() * 17);
        }

        public override string ToString()
        {
            return "(" + Point2D.Format(M00, M01, M02) + "; " + Point2D.Format(M10, M11, M12) + "; " +
                Point2D.Format(M20, M21, M22) + ")";
        }
    }
}
