/*
 * Checks the 3x3 and 2x2 matrix types on worked examples. It covers a rotation followed by a move
 * of the plane with its inverse and determinant, a shear with a mirror applied to vectors and
 * lifted into space, and the errors thrown when no inverse exists.
 */
using QUAVIRA.Math;
using Xunit;

namespace QUAVIRA.Tests.Math
{
    public class MatrixTests
    {
        /// <summary>
        /// The rotation uses the sine and cosine of pi/2, which are not exact in floating point, so
        /// points are compared within 1e-12.
        /// </summary>
        private static void AssertNear(Point2D expected, Point2D actual)
        {
            Assert.True(Point2D.AreApproxEqual(expected, actual, 1e-12), expected + " != " + actual);
        }

        [Fact]
        public void Matrix3DRotatesAndMovesThePlaneAndItsInverseUndoesIt()
        {
            // A quarter turn, then a move by (5, 1): (1, 0) goes to (0, 1) and on to (5, 2).
            Matrix3D m = Transformation3D.Translation(5, 1) * Transformation3D.Rotate(System.Math.PI / 2);
            AssertNear(new Point2D(5, 2), m.Transform(new Point2D(1, 0)));
            // Directions turn but don't move.
            Vector2D v = m.Transform(new Vector2D(2, 0));
            Assert.Equal(0, v.X, 12);
            Assert.Equal(2, v.Y, 12);

            Matrix3D inverse = m.GetInverse();
            AssertNear(new Point2D(1, 0), inverse.Transform(new Point2D(5, 2)));
            Matrix3D product = inverse * m;
            // inverse * m must be the identity. In the flattened list, indices 0, 4 and 8 are the
            // diagonal, which are exactly the indices where i % 4 == 0.
            for (int i = 0; i < 9; i++)
                Assert.Equal(i % 4 == 0 ? 1 : 0, new[] { product.M00, product.M01, product.M02, product.M10, product.M11, product.M12, product.M20, product.M21, product.M22 }[i], 12);
            // A rotation combined with a move keeps area and orientation, so the determinant is 1.
            Assert.Equal(1, m.GetDeterminant(), 12);
            Assert.Throws<System.ArithmeticException>(() => Matrix3D.Zero.GetInverse());
        }

        [Fact]
        public void Matrix2DMapsVectorsAndItsInverseUndoesIt()
        {
            // A shear and a mirror in Y, as the SHX font scaling builds it.
            Matrix2D m = new Matrix2D(2, 1, 0, -3);
            // The arguments are read row by row: (2*1 + 1*1, 0*1 - 3*1) = (3, -3).
            Vector2D v = m.Transform(new Vector2D(1, 1));
            Assert.Equal(3, v.X, 12);
            Assert.Equal(-3, v.Y, 12);
            Vector2D back = m.GetInverse().Transform(v);
            Assert.Equal(1, back.X, 12);
            Assert.Equal(1, back.Y, 12);
            // The same map in space leaves Z alone.
            Point3D p = ((Matrix4D)m).Transform(new Point3D(1, 1, 7));
            Assert.Equal(new Point3D(3, -3, 7), p);
            // The rows (1, 2) and (2, 4) are proportional, so the determinant is 0 and the inverse
            // throws.
            Assert.Throws<System.ArithmeticException>(() => new Matrix2D(1, 2, 2, 4).GetInverse());
        }
    }
}
