using System;
using System.Runtime.InteropServices;

namespace QUAVIRA.Math
{
    /// <summary>
    /// 4x4 transformation matrix acting on column vectors: p' = M p, so in A * B, B acts first.
    /// Mrc is the element at row r, column c; the translation is in M03, M13, M23.
    /// </summary>
    /// <remarks>
    /// The fields are laid out column after column, the order OpenGL's glLoadMatrixd reads.
    /// </remarks>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public struct Matrix4D : IEquatable<Matrix4D>
    {
        public static readonly Matrix4D Identity = new Matrix4D(
            1, 0, 0, 0,
            0, 1, 0, 0,
            0, 0, 1, 0,
            0, 0, 0, 1);

        public double M00, M10, M20, M30;
        public double M01, M11, M21, M31;
        public double M02, M12, M22, M32;
        public double M03, M13, M23, M33;

        /// <summary>
        /// Create a matrix from its elements, row after row.
        /// </summary>
        public Matrix4D(
            double m00, double m01, double m02, double m03,
            double m10, double m11, double m12, double m13,
            double m20, double m21, double m22, double m23,
            double m30, double m31, double m32, double m33)
        {
            M00 = m00; M01 = m01; M02 = m02; M03 = m03;
            M10 = m10; M11 = m11; M12 = m12; M13 = m13;
            M20 = m20; M21 = m21; M22 = m22; M23 = m23;
            M30 = m30; M31 = m31; M32 = m32; M33 = m33;
        }

        public Matrix4D(Matrix4D m)
        {
            this = m;
        }

        /// <summary>
        /// The linear map of the 3x3 matrix, no translation.
        /// </summary>
        public Matrix4D(Matrix3D m)
            : this(m.M00, m.M01, m.M02, 0, m.M10, m.M11, m.M12, 0, m.M20, m.M21, m.M22, 0, 0, 0, 0, 1)
        {
        }

        /// <summary>
        /// A matrix from its 16 elements, column after column (the order of ForEachElement).
        /// </summary>
        public Matrix4D(double[] elements)
        {
            this = new Matrix4D();
            for (int i = 0; i < 16; i++)
                this[i % 4, i / 4] = elements[i];
        }

        /// <summary>
        /// Element at row r and column c.
        /// </summary>
        public double this[int r, int c]
        {
            get
            {
                switch (c * 4 + r)
                {
                    case 0: return M00; case 1: return M10; case 2: return M20; case 3: return M30;
                    case 4: return M01; case 5: return M11; case 6: return M21; case 7: return M31;
                    case 8: return M02; case 9: return M12; case 10: return M22; case 11: return M32;
                    case 12: return M03; case 13: return M13; case 14: return M23; case 15: return M33;
                    default: throw new IndexOutOfRangeException();
                }
            }
            set
            {
                switch (c * 4 + r)
                {
                    case 0: M00 = value; break; case 1: M10 = value; break; case 2: M20 = value; break; case 3: M30 = value; break;
                    case 4: M01 = value; break; case 5: M11 = value; break; case 6: M21 = value; break; case 7: M31 = value; break;
                    case 8: M02 = value; break; case 9: M12 = value; break; case 10: M22 = value; break; case 11: M32 = value; break;
                    case 12: M03 = value; break; case 13: M13 = value; break; case 14: M23 = value; break; case 15: M33 = value; break;
                    default: throw new IndexOutOfRangeException();
                }
            }
        }

        public static Matrix4D Multiply(Matrix4D a, Matrix4D b)
        {
            Matrix4D r = new Matrix4D();
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    r[i, j] = a[i, 0] * b[0, j] + a[i, 1] * b[1, j] + a[i, 2] * b[2, j] + a[i, 3] * b[3, j];
                }
            }
            return r;
        }

        public static Matrix4D operator *(Matrix4D a, Matrix4D b)
        {
            return Multiply(a, b);
        }

        public static bool operator ==(Matrix4D a, Matrix4D b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(Matrix4D a, Matrix4D b)
        {
            return !a.Equals(b);
        }

        /// <summary>
        /// Transform a point, dividing by the resulting weight (so projections work too).
        /// </summary>
        public Point3D Transform(Point3D p)
        {
            double w = M30 * p.X + M31 * p.Y + M32 * p.Z + M33;
            return new Point3D(
                (M00 * p.X + M01 * p.Y + M02 * p.Z + M03) / w,
                (M10 * p.X + M11 * p.Y + M12 * p.Z + M13) / w,
                (M20 * p.X + M21 * p.Y + M22 * p.Z + M23) / w);
        }

        /// <summary>
        /// Transform a direction: the translation does not act on it.
        /// </summary>
        public Vector3D Transform(Vector3D v)
        {
            return new Vector3D(
                M00 * v.X + M01 * v.Y + M02 * v.Z,
                M10 * v.X + M11 * v.Y + M12 * v.Z,
                M20 * v.X + M21 * v.Y + M22 * v.Z);
        }

        public Vector4D Transform(Vector4D v)
        {
            return new Vector4D(
                M00 * v.X + M01 * v.Y + M02 * v.Z + M03 * v.W,
                M10 * v.X + M11 * v.Y + M12 * v.Z + M13 * v.W,
                M20 * v.X + M21 * v.Y + M22 * v.Z + M23 * v.W,
                M30 * v.X + M31 * v.Y + M32 * v.Z + M33 * v.W);
        }

        /// <summary>
        /// Transform a point in the plane z = 0 and drop the resulting Z.
        /// </summary>
        public Point2D TransformTo2D(Point2D p)
        {
            return (Point2D)Transform(new Point3D(p.X, p.Y, 0));
        }

        public Point2D TransformTo2D(Point3D p)
        {
            return (Point2D)Transform(p);
        }

        public Point3D TransformTo3D(Point2D p)
        {
            return Transform(new Point3D(p.X, p.Y, 0));
        }

        public Vector3D TransformTo3D(Vector2D v)
        {
            return Transform(new Vector3D(v.X, v.Y, 0));
        }

        /// <summary>
        /// Transform a point in homogeneous coordinates and divide by the resulting weight.
        /// </summary>
        public Point3D TransformTo3D(Vector4D v)
        {
            return Transform(v).ToPoint3D();
        }

        /// <summary>
        /// Transform a point to homogeneous coordinates without dividing by the weight.
        /// </summary>
        public Vector4D TransformTo4D(Point3D p)
        {
            return Transform(new Vector4D(p.X, p.Y, p.Z, 1));
        }

        public static Vector4D operator *(Matrix4D m, Vector4D v)
        {
            return m.Transform(v);
        }

        /// <summary>
        /// Transform a point in the plane z = 0 and drop the resulting Z (dividing by the weight).
        /// </summary>
        public Point2D Transform(Point2D p)
        {
            return TransformTo2D(p);
        }

        /// <summary>
        /// Transform a direction in the plane z = 0 and drop the resulting Z.
        /// </summary>
        public Vector2D Transform(Vector2D v)
        {
            return new Vector2D(M00 * v.X + M01 * v.Y, M10 * v.X + M11 * v.Y);
        }

        public Point2D TransformToPoint2D(Point3D p)
        {
            return TransformTo2D(p);
        }

        /// <summary>
        /// Transform a direction (weight 0) to homogeneous coordinates.
        /// </summary>
        public Vector4D TransformTo4D(Vector3D v)
        {
            return Transform(new Vector4D(v.X, v.Y, v.Z, 0));
        }

        /// <summary>
        /// Transform a direction and drop the resulting Z.
        /// </summary>
        public Vector2D TransformTo2D(Vector3D v)
        {
            return (Vector2D)Transform(v);
        }

        /// <summary>
        /// Transform a point by the upper 2 rows only, with no division by a weight: X and Y of
        /// an affine map.
        /// </summary>
        public Point2D Transform4x2(Point3D p)
        {
            return new Point2D(M00 * p.X + M01 * p.Y + M02 * p.Z + M03, M10 * p.X + M11 * p.Y + M12 * p.Z + M13);
        }

        /// <summary>
        /// Transform a point by the upper 3 rows only, with no division by a weight (an affine
        /// map).
        /// </summary>
        public Point3D Transform4x3(Point3D p)
        {
            return new Point3D(
                M00 * p.X + M01 * p.Y + M02 * p.Z + M03,
                M10 * p.X + M11 * p.Y + M12 * p.Z + M13,
                M20 * p.X + M21 * p.Y + M22 * p.Z + M23);
        }

        public Vector4D TransformTo4D(Point2D p)
        {
            return Transform(new Vector4D(p.X, p.Y, 0, 1));
        }

        /// <summary>
        /// Transform a point in homogeneous coordinates, divide by the resulting weight and drop Z.
        /// </summary>
        public Point2D TransformToPoint2D(Vector4D v)
        {
            return Transform(v).ToPoint2D();
        }

        public Point2D TransformTo2D(Vector4D v)
        {
            return TransformToPoint2D(v);
        }

        /// <summary>
        /// Transform a point in homogeneous coordinates and divide by the resulting weight.
        /// </summary>
        public Point3D TransformToPoint3D(Vector4D v)
        {
            return Transform(v).ToPoint3D();
        }

        /// <summary>
        /// Transform a point in homogeneous coordinates to a GDI+ point (X and Y divided by the
        /// resulting weight).
        /// </summary>
        public System.Drawing.PointF TransformToPointF(Vector4D v)
        {
            Point2D p = TransformToPoint2D(v);
            return new System.Drawing.PointF((float)p.X, (float)p.Y);
        }

        public System.Drawing.PointF TransformToPointF(Point2D p)
        {
            return TransformToPointF(new Vector4D(p.X, p.Y, 0, 1));
        }

        /// <summary>
        /// The translation part: where the origin goes.
        /// </summary>
        public Vector3D GetTranslation()
        {
            return new Vector3D(M03, M13, M23);
        }

        /// <summary>
        /// The upper left 3x3 part, the linear map of directions.
        /// </summary>
        public Matrix3D ToMatrix3D()
        {
            return new Matrix3D(M00, M01, M02, M10, M11, M12, M20, M21, M22);
        }

        /// <summary>
        /// Call action with each element, column after column (the order of the fields).
        /// </summary>
        public void ForEachElement(Action<double> action)
        {
            for (int c = 0; c < 4; c++)
            {
                for (int r = 0; r < 4; r++)
                    action(this[r, c]);
            }
        }

        /// <summary>
        /// The determinant, by Laplace expansion along the 2x2 minors of the first two rows.
        /// </summary>
        public double GetDeterminant()
        {
            double s0 = M00 * M11 - M10 * M01, s1 = M00 * M12 - M10 * M02, s2 = M00 * M13 - M10 * M03;
            double s3 = M01 * M12 - M11 * M02, s4 = M01 * M13 - M11 * M03, s5 = M02 * M13 - M12 * M03;
            double c5 = M22 * M33 - M32 * M23, c4 = M21 * M33 - M31 * M23, c3 = M21 * M32 - M31 * M22;
            double c2 = M20 * M33 - M30 * M23, c1 = M20 * M32 - M30 * M22, c0 = M20 * M31 - M30 * M21;
            return s0 * c5 - s1 * c4 + s2 * c3 + s3 * c2 - s4 * c1 + s5 * c0;
        }

        /// <summary>
        /// The transposed matrix: rows become columns.
        /// </summary>
        public Matrix4D GetTranspose()
        {
            return new Matrix4D(
                M00, M10, M20, M30,
                M01, M11, M21, M31,
                M02, M12, M22, M32,
                M03, M13, M23, M33);
        }

        /// <summary>
        /// The inverse matrix; invertible tells whether there is one (else the result is the
        /// zero matrix).
        /// </summary>
        public Matrix4D GetInverse(out bool invertible)
        {
            try
            {
                invertible = true;
                return GetInverse();
            }
            catch (ArithmeticException)
            {
                invertible = false;
                return new Matrix4D();
            }
        }

        /// <summary>
        /// The inverse matrix, by Gauss-Jordan elimination with partial pivoting.
        /// </summary>
        /// <exception cref="ArithmeticException">The matrix is singular.</exception>
        public Matrix4D GetInverse()
        {
            double[,] a = new double[4, 8];
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                    a[i, j] = this[i, j];
                a[i, 4 + i] = 1;
            }
            for (int col = 0; col < 4; col++)
            {
                int pivot = col;
                for (int row = col + 1; row < 4; row++)
                {
                    if (System.Math.Abs(a[row, col]) > System.Math.Abs(a[pivot, col]))
                        pivot = row;
                }
                if (a[pivot, col] == 0)
                    throw new ArithmeticException("Matrix is singular and has no inverse.");
                if (pivot != col)
                {
                    for (int j = 0; j < 8; j++)
                    {
                        double t = a[col, j];
                        a[col, j] = a[pivot, j];
                        a[pivot, j] = t;
                    }
                }
                double f = 1.0 / a[col, col];
                for (int j = 0; j < 8; j++)
                    a[col, j] *= f;
                for (int row = 0; row < 4; row++)
                {
                    if (row != col && a[row, col] != 0)
                    {
                        double g = a[row, col];
                        for (int j = 0; j < 8; j++)
                            a[row, j] -= g * a[col, j];
                    }
                }
            }
            Matrix4D result = new Matrix4D();
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                    result[i, j] = a[i, 4 + j];
            }
            return result;
        }

        public bool Equals(Matrix4D other)
        {
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    if (this[i, j] != other[i, j])
                        return false;
                }
            }
            return true;
        }

        public override bool Equals(object obj)
        {
            return obj is Matrix4D && Equals((Matrix4D)obj);
        }

        public override int GetHashCode()
        {
            return M00.GetHashCode() ^ (M11.GetHashCode() * 397) ^ (M22.GetHashCode() * 7919) ^ (M03.GetHashCode() * 31) ^
                (M13.GetHashCode() * 17) ^ (M23.GetHashCode() * 13);
        }

        public override string ToString()
        {
            return "(" + Point2D.Format(M00, M01, M02, M03) + "; " + Point2D.Format(M10, M11, M12, M13) + "; " +
                Point2D.Format(M20, M21, M22, M23) + "; " + Point2D.Format(M30, M31, M32, M33) + ")";
        }
    }
}
