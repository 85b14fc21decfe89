/*
 * Holds a dense rectangular matrix of doubles in one two-dimensional array. It offers element
 * access, row swaps, addition, subtraction and multiplication, copies, a tolerance-based equality
 * check and an in-place LU factorization with partial pivoting. The factorization overwrites the
 * array so that it then holds both triangular factors. GetLUDecompositionL and GetLUDecompositionU
 * read those factors back out, and GetPermutation applies the returned row order to an unfactored
 * matrix. The operators and copy helpers build new matrices, while the indexer, the row swaps and
 * the factorization change the array in place.
 */
using System;

namespace QUAVIRA.Math
{
    /// <summary>Matrix of size m x n (m rows and n columns).</summary>
    public class MatrixD
    {
        #region Matrix(rowCount)
        /// <summary>
        /// Create an empty square matrix with the specified number of rows and columns.
        /// Values are set to their default value.
        /// </summary>
        public MatrixD(int rowCount)
        {
            bpt = new double[rowCount, rowCount];
        }
        #endregion

        #region Matrix(rowCount, columnCount)
        /// <summary>
        /// Create an empty matrix with the specified number of rows and columns.
        /// Values are set to their default value.
        /// </summary>
        public MatrixD(int rowCount, int columnCount)
        {
            bpt = new double[rowCount, columnCount];
        }
        #endregion

        #region Matrix(values)
        /// <summary>Create a new Matrix from another one.</summary>
        public MatrixD(double[,] values)
        {
            // Keeps the caller's array itself rather than a copy, so later writes through either
            // reference are seen by both; use CreateCopy for an independent matrix.
            bpt = values;
        }
        #endregion

        #region RowCount
        /// <summary>Number of rows of the matrix.</summary>
        public int RowCount
        {
            get { return bpt.GetLength(0); }
        }
        #endregion

        #region ColumnCount
        /// <summary>Number of columns of the matrix.</summary>
        public int ColumnCount
        {
            get { return bpt.GetLength(1); }
        }
        #endregion

        #region Values
        /// <summary>The values of the matrix entries.</summary>
        public double[,] Values
        {
            get { return bpt; }
            set { bpt = value; }
        }
        #endregion

        #region this[row, column]
        /// <summary>The value of the matrix entry at the given row and column.</summary>
        public double this[int row, int column]
        {
            get { return bpt[row, column]; }
            set { bpt[row, column] = value; }
        }
        #endregion

        #region LUPDecomposition
        /// <summary>
        /// Compute LU Factorization.
        /// </summary>
        public bool LUPDecomposition(double tolerance, out int[] P, out int pivotCount)
        {
        // Uses the row count as the size in both directions, so the matrix is treated as square.
        // On success, entries below the diagonal hold the L multipliers and entries on and above
        // it hold U. P[i] names the original row now at row i, and pivotCount counts the swaps
        // made. For example, [[1,2],[3,4]] swaps its rows (P={1,0}, pivotCount=1) and ends as
        // [[3,4],[1/3,2/3]].
        double pivot;
        int kIndex;
        int nRows = bpt.GetLength(0);
        P = new int[nRows];

        pivotCount = 0;
        for (int i = 0; i < nRows; i++) P[i] = i;
        for (int i = 0; i < nRows; i++)
        {
                // Find pivot.
                kIndex = i;
                pivot = 0.0;
                // Partial pivoting takes the largest absolute value in column i from row i down,
                // which keeps every stored multiplier within [-1,1].
                for (int j = i; j < nRows; j++)
                {
                   double p = System.Math.Abs(this[j, i]);
                   if (p > pivot)
                   {
                       pivot = p;
                       kIndex = j;
                   }
                }
                // A largest candidate below tolerance means the column is treated as singular. The
                // method stops here with the earlier columns already eliminated and the rows
                // already swapped.
                if (pivot < tolerance) return false;
                // The permutation entry and the stored row move together, so P keeps matching the
                // current row order.
                if (kIndex != i)
                {
                    int piv = P[i];
                    P[i] = P[kIndex];
                    P[kIndex] = piv;
                    SwapRows(i, kIndex);
                    pivotCount++;
                }

                // Do elimination.
                for (int j = i + 1; j < nRows; j++)
                {
                    int colIndex = j;
                    int col = i;
                    // Stores the multiplier in the eliminated position, where the zero of U would
                    // otherwise go, so L needs no separate storage.
                    this[colIndex, col] = this[colIndex, col] / this[i, i];
                    double mult = this[j, i];
                    // A zero multiplier would leave the row unchanged, so its update loop is
                    // skipped.
                    if (mult != 0.0)
                    {
                        int start = i + 1;
                        for (int k = start; k < nRows; k++)
                        {
                            int rowIndex = j;
                            // Only columns right of the pivot are updated; column i of this row
                            // now holds the multiplier and must not be overwritten.
                            this[rowIndex, k] = this[rowIndex, k] - mult * this[i, k];
                        }
                    }
                }
            }
            return true;
        }
        #endregion

        #region GetLUDecompositionL
        /// <summary>Retrieves the L component of an LU decomposition.</summary>
        public MatrixD GetLUDecompositionL()
        {
            // Meant to be called on a matrix already factored by LUPDecomposition. It puts a unit
            // diagonal and copies the stored multipliers from strictly below the diagonal into a
            // new matrix.
            int nRows = RowCount;
            MatrixD l = new MatrixD(nRows);
            for (int i = 0; i < nRows; i++)
            {
                l[i, i] = 1.0;
                for (int j = 0; j < i; j++) l[i, j] = bpt[i, j];
            }
            return l;
        }
        #endregion

        #region GetLUDecompositionU
        /// <summary>Retrieves the U component of an LU decomposition.</summary>
        public MatrixD GetLUDecompositionU()
        {
            // Copies the diagonal and everything above it from a factored matrix; the lower part
            // of the new matrix stays zero.
            int nRows = RowCount;
            MatrixD u = new MatrixD(nRows);
            for (int i = 0; i < nRows; i++)
            {
                for (int j = i; j < nRows; j++) u[i, j] = bpt[i, j];
            }
            return u;
        }
        #endregion

        #region GetPermutation
        /// <summary>
        /// Row i of the result is row P[i] of this matrix; with P={2,0,1}, result row 0 is source
        /// row 2. Called on the unfactored matrix with P from LUPDecomposition, it gives the
        /// row-permuted matrix equal to L times U.
        /// </summary>
        public MatrixD GetPermutation(int[] P)
        {
            int nRows = RowCount;
            int nCols = ColumnCount;
            MatrixD ret = new MatrixD(nRows, nCols);
            for (int i = 0; i < nRows; i++)
                for (int j = 0; j < nCols; j++) ret[i, j] = bpt[P[i], j];
            return ret;
        }
        #endregion

        #region SwapRows
        /// <summary>Swap rows</summary>
        public void SwapRows(int r0, int r1)
        {
            if (r0 == r1) return;
            int nCols = bpt.GetLength(1);
            for (int j = 0; j < nCols; j++)
            {
                double val = bpt[r0, j];
                bpt[r0, j] = bpt[r1, j];
                bpt[r1, j] = val;
            }
        }
        #endregion

        /// <summary>
        /// Swaps only columns c0 and beyond, leaving the two rows' earlier columns in place.
        /// </summary>
        public void SwapRowsPartial(int r0, int r1, int c0)
        {
            if (r0 == r1) return;
            int nCols = bpt.GetLength(1);
            for (int j = c0; j < nCols; j++)
            {
                double val = bpt[r0, j];
                bpt[r0, j] = bpt[r1, j];
                bpt[r1, j] = val;
            }
        }

        /// <summary>
        /// Two null matrices count as equal, while exactly one null throws. Shape differences are
        /// checked before any value. Entries are compared row by row, and the first pair outside
        /// tolerance throws with its indices and both values.
        /// </summary>
        public static void AssertAreEqual(MatrixD a, MatrixD b, double tolerance)
        {
            if (a == null && b == null) return;
            if (a == null || b == null) throw new System.NullReferenceException();
            int nrows = a.bpt.GetLength(0);
            if (nrows != b.bpt.GetLength(0))
                throw new System.Exception("Matrix row counts are not equal.");
            int ncols = a.bpt.GetLength(1);
            if (ncols != b.bpt.GetLength(1))
                throw new System.Exception("Matrix column counts are not equal.");
            for (int i = 0; i < nrows; i++)
            {
                for (int j = 0; j < ncols; j++)
                {
                    if (!MathUtil.AreApproxEqual(a[i, j], b[i, j], tolerance))
                    {
                        throw new System.Exception(
                            string.Format(
                              "Matrix entry a[{0},{1}] = {2} is not approximately equal to b[{0},{1}] = {3}",
                              i, j, a[i, j], b[i, j]));
                    }
                }
            }
        }

        #region Operator +
        /// <summary>
        /// Requires identical shapes and returns a new matrix of element-wise sums, leaving both
        /// operands unchanged.
        /// </summary>
        public static MatrixD operator +(MatrixD a, MatrixD b)
        {
            int nRows0 = a.RowCount;
            int nCols0 = a.ColumnCount;
            int nRows1 = b.RowCount;
            int nCols1 = b.ColumnCount;
            if (nRows0 != nRows1)
                throw new System.ArgumentException("Dimensions do not agree.");
            if (nCols0 != nCols1)
                throw new System.ArgumentException("Dimensions do not agree.");
            MatrixD ret = new MatrixD(nRows0, nCols1);
            for (int i = 0; i < nRows0; i++)
                for (int j = 0; j < nCols0; j++)
                    ret[i, j] = a[i, j] + b[i, j];
            return ret;
        }
        #endregion

        #region Operator -
        /// <summary>
        /// Same shape rule as addition; each entry is a[i,j] minus b[i,j] in a new matrix.
        /// </summary>
        public static MatrixD operator -(MatrixD a, MatrixD b)
        {
            int nRows0 = a.RowCount;
            int nCols0 = a.ColumnCount;
            int nRows1 = b.RowCount;
            int nCols1 = b.ColumnCount;
            if (nRows0 != nRows1)
                throw new System.ArgumentException("Dimensions do not agree.");
            if (nCols0 != nCols1)
                throw new System.ArgumentException("Dimensions do not agree.");
            MatrixD ret = new MatrixD(nRows0, nCols1);
            for (int i = 0; i < nRows0; i++)
                for (int j = 0; j < nCols0; j++)
                    ret[i, j] = a[i, j] - b[i, j];
            return ret;
        }
        #endregion

        #region Operator *
        /// <summary>
        /// Needs a's column count to equal b's row count. For example, a 2x3 times a 3x2 gives a
        /// 2x2 whose entry [i,j] sums the three products a[i,k]*b[k,j].
        /// </summary>
        public static MatrixD operator *(MatrixD a, MatrixD b)
        {
            int nCols0 = a.ColumnCount;
            int nRows1 = b.RowCount;
            if (nCols0 != nRows1)
                throw new System.ArgumentException("Dimensions do not agree.");
            int nRows0 = a.RowCount;
            int nCols1 = b.ColumnCount;
            MatrixD ret = new MatrixD(nRows0, nCols1);
            for (int i = 0; i < nRows0; i++)
            {
                for (int j = 0; j < nCols1; j++)
                {
                    double acc = 0.0;
                    for (int k = 0; k < nCols0; k++) acc += a[i, k] * b[k, j];
                    ret[i, j] = acc;
                }
            }
            return ret;
        }
        #endregion

        #region CreateIdentity(rowCount)
        public static MatrixD CreateIdentity(int rowCount)
        {
            // New arrays start at zero, so only the diagonal needs setting.
            MatrixD m = new MatrixD(rowCount, rowCount);
            for (int i = 0; i < rowCount; i++) m[i, i] = 1.0;
            return m;
        }
        #endregion

        #region CreateCopy
        /// <summary>
        /// Copies element by element into a freshly allocated array, so the result shares no
        /// storage with m.
        /// </summary>
        public static MatrixD CreateCopy(double[,] m)
        {
            MatrixD ret = new MatrixD(m.GetLength(0), m.GetLength(1));
            int nrows = ret.RowCount;
            int ncols = ret.ColumnCount;
            for (int i = 0; i < nrows; i++)
                for (int j = 0; j < ncols; j++)
                    ret[i, j] = m[i, j];
            return ret;
        }
        #endregion

        #region Clone()
        public MatrixD Clone()
        {
            return CreateCopy(bpt);
        }
        #endregion

        #region Data members
        /// <summary>
        /// The single backing store read and written by every member. It can be shared with the
        /// caller through the array constructor and the Values property.
        /// </summary>
        private double[,] bpt;
        #endregion
    }
}
