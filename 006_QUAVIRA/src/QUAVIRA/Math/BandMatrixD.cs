using System;
using System.Collections.Generic;

namespace QUAVIRA.Math
{
	/// <summary>
	/// Summary description for BandMatrixD.
	/// </summary>
	public class BandMatrixD
	{
		/// <summary>
		/// Creates a <see cref="BandMatrixD"/> with the specified values and
		/// bandwidths. <paramref name="values"/> can be a subsection of a
		/// larger matrix. This is useful for instance in implicit PDE solvers.
		/// </summary>
		/// <param name="values">
		/// Values for this matrix.
		/// </param>
		/// <param name="lowerBandWidth">
		/// Lower bandwidth.
		/// </param>
		/// <param name="upperBandWidth">
		/// Upper bandwidth.
		/// </param>
		public BandMatrixD(double[, ] values, int lowerBandWidth,
			int upperBandWidth)
		{
			this.values = values;
			this.lowerBandWidth = lowerBandWidth;
			this.upperBandWidth = upperBandWidth;
		}

		/// <summary>
		/// Creates a <see cref="BandMatrixD"/> of the given size and with the
		/// specified bandwidths.
		/// </summary>
		/// <param name="rowCount">
		/// Number of rows in this matrix.
		/// </param>
		/// <param name="lowerBandWidth">
		/// Lower bandwidth.
		/// </param>
		/// <param name="upperBandWidth">
		/// Upper bandwidth.
		/// </param>
		public BandMatrixD(int rowCount, int lowerBandWidth, int upperBandWidth) : this(new double[rowCount, lowerBandWidth + upperBandWidth + 1], lowerBandWidth, upperBandWidth)
		{
		}
		/// <summary>
		/// Creates a <see cref="BandMatrixD"/> with the specified values and
		/// bandwidth.
		/// </summary>
		/// <param name="values">
		/// Values for this matrix.
		/// </param>
		/// <param name="halfBandWidth">
		/// Half the bandwidth.
		/// </param>
		public BandMatrixD(double[,] values, int halfBandWidth)
		{
			this.values = values;
			this.lowerBandWidth = halfBandWidth;
			this.upperBandWidth = halfBandWidth;
		}
		/// <summary>
		/// Creates a <see cref="BandMatrixD"/> of the given size and with the
		/// specified bandwidth.
		/// </summary>
		/// <param name="rowCount">
		/// Number of rows in this matrix.
		/// </param>
		/// <param name="halfBandWidth">
		/// Half the bandwidth.
		/// </param>
		public BandMatrixD(int rowCount, int halfBandWidth) : this(new double[rowCount, 2 * halfBandWidth + 1], halfBandWidth)
		{
		}
		public BandMatrixD(MatrixD m, int halfBandWidth) :
			this(m, halfBandWidth, halfBandWidth)
		{
		}

		/// <summary>
		/// Creates a <see cref="BandMatrixD"/> from the given matrix, the
		/// result will be a band matrix. 
		/// </summary>
		/// <param name="m"></param>
		/// <param name="lowerBandWidth"></param>
		/// <param name="upperBandWidth"></param>
		public BandMatrixD(MatrixD m, int lowerBandWidth, int upperBandWidth)
		{
			int rowCount = m.RowCount;
			values =
				new double[rowCount, lowerBandWidth + 1 + upperBandWidth];
			int bandColumnCount = values.GetLength(1);

			for (int row = 0; row < rowCount; ++row)
			{
				for (int leftColumn = 0; leftColumn < bandColumnCount; ++leftColumn)
				{
					// Calculate the affected right column, it can be a
					// negative index.
					int rightColumn = leftColumn - lowerBandWidth + row;
					if (rightColumn >= 0)
					{
						// Set value only if within bounds.
						if (rightColumn < rowCount)
						{
							values[row, leftColumn] = m[row, rightColumn];
						}
					}
				}
			}
			this.lowerBandWidth = lowerBandWidth;
			this.upperBandWidth = upperBandWidth;
		}

		/// <summary>
		/// Values the band matrix, including wasted space for off diagonals.
		/// </summary>
		public double[,] Values
		{
			get
			{
				return values;
			}
			set
			{
				values = value;
			}
		}

		/// <summary>
		/// Exact number of rows.
		/// </summary>
		public int RowCount
		{
			get
			{
				return values.GetLength(0);
			}
		}

		/// <summary>
		/// Lower bandwidth, excluding the diagonal. So 2 means that there are
		/// two lower off diagonals.
		/// </summary>
		public int LowerBandWidth
		{
			get
			{
				return lowerBandWidth;
			}
			set
			{
				lowerBandWidth = value;
			}
		}

		/// <summary>
		/// Upper bandwidth, excluding the diagonal. So 2 means that there are
		/// two upper off diagonals.
		/// </summary>
		public int UpperBandWidth
		{
			get
			{
				return upperBandWidth;
			}
			set
			{
				upperBandWidth = value;
			}
		}

		public double this[int row, int col]
		{
			get
			{
				// Element (row, col) lives in band column lowerBandWidth + col - row, so the
				// diagonal is band column lowerBandWidth. With lowerBandWidth 1, element (3, 2) is
				// values[3, 0] and (3, 4) is values[3, 2]. Indices outside the band are not
				// checked here and either hit the wrong cell or throw.
				return values[row,
					lowerBandWidth + col - row];
			}
			set
			{
				values[row,
					lowerBandWidth + col - row] = value;
			}
		}
		
		/// <summary>
		/// LU decomposition of this matrix, see http://www.netlib.org/lapack/.
		/// Returns <see langword="true"/> if the LU decomposition
		/// succeeded. The matrix
		/// L is fully scaled, so that the resulting BandMatrixD contains both
		/// L and U. In place operation.
		/// </summary>
		/// <param name="tolerance">
		/// Tolerance to be used as a zero test, absolute not relative.
		/// </param>
		public bool LUDecomposition(double tolerance)
		{
			// Get number of variables.
			int n = values.GetLength(0);
			// Gaussian elimination in column order with no row exchanges, so the matrix needs
			// nonzero pivots along the way. The multipliers of L overwrite the entries below the
			// diagonal, and U keeps the diagonal and above; L's unit diagonal is implied.
			for (int k = 0;
				k < n;
				k++)
			{
				// Calculate the last row (k + 1 in 1 index system) so that the
				// factorization still holds.
				int jMax = System.Math.Min(n,
					k + lowerBandWidth + 1);
				// Calculate the last column (k + 1 in 1 index system) to scale
				// the column and to zero-reduce it.
				int iMax = System.Math.Min(n,
					k + upperBandWidth + 1);
				// Find largest element in column, find those so that we scale
				// with something.
				double maxElem = 0;
				// The largest magnitude in the column is compared against tolerance; the
				// pivot used is always this[k, k], so it is checked against tolerance as well.
				for (int i = k; i < jMax; ++i)
				{
					double elem = System.Math.Abs(this[i, k]);
					if (elem > maxElem)
					{
						maxElem = elem;
					}
				}
				// Check tolerance.
				if (maxElem < tolerance || System.Math.Abs(this[k, k]) < tolerance)
				{
					return false;
				}
				// Scale column and zero reduce the next column.
				for (int i = k + 1; i < jMax; ++i)
				{
					int r = i;
					// Scale.
					this[r, k] = this[r, k] / this[k, k];
					double q = this[i, k];
					// Skips the update when the multiplier is exactly zero, which is common in
					// sparse bands.
					if (q != 0)
					{
						// Zero reduce.
						for (int j = k + 1; j < iMax; ++j)
						{
						  this[r, j] = this[r, j] - q * this[k, j];
						}
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Returns the solution x of LU * x = rhs, where LU is an LU
		/// decomposited <see cref="BandMatrixD"/>.
		/// </summary>
		/// <param name="LU">
		/// <see cref="BandMatrixD"/> LU decomposited matrix.
		/// </param>
		/// <param name="rhs">
		/// Rhs.
		/// </param>
		public static IList<Vector4D> Solve(
			BandMatrixD LU, IList<Vector4D> rhs)
		{
			IList<Vector4D> tmp = SolveForward(LU, rhs);
			return SolveBackward(LU, tmp);
		}
		/// <summary>
		/// The result is sized from rhs but filled up to LU.RowCount, so rhs needs at least that
		/// many entries.
		/// </summary>
		public static IList<Vector4D> SolveForward(BandMatrixD LU, IList<Vector4D> rhs)
		{
			Vector4D[] res = new Vector4D[rhs.Count];
			int rowCount = LU.RowCount;
			for (int row = 0; row < rowCount; ++row)
			{
				Vector4D rowRHS = rhs[row];
				// Forward substitution with the unit lower triangle, so there is no division. The
				// column loop starts at row - lowerBandWidth so it never reads outside the band.
				for (int col = System.Math.Max(0, row - LU.lowerBandWidth); col < row; ++col)
				{
					rowRHS -= LU[row, col] * res[col];
				}
				res[row] = rowRHS;
			}
			return res;
		}
		public static IList<Vector4D> SolveBackward(BandMatrixD LU, IList<Vector4D> rhs)
		{
			Vector4D[] res = new Vector4D[rhs.Count];
			int rowCount = LU.RowCount;
			// Back substitution from the last row, using the upper triangle stored on and above
			// the diagonal.
			for (int row = rowCount - 1; row >= 0; --row)
			{
				Vector4D rowRHS = rhs[row];
				for (int col = row + 1;
					col < System.Math.Min(rowCount, row + LU.upperBandWidth + 1); ++col)
				{
					rowRHS -= LU[row, col] * res[col];
				}
				// Check for zero pivot.
				double pivot = LU[row, row];
				// Only an exact zero pivot is caught, and it returns null rather than throwing, so
				// callers must check for null. Tiny nonzero pivots still divide.
				if (pivot == 0.0)
				{
					return null;
				}
				res[row] = rowRHS /  pivot;
			}
			return res;
		}

		public static IList<Point2D> Solve(BandMatrixD LU, IList<Point2D> rhs)
		{
			IList<Point2D> tmp = SolveForward(LU, rhs);
			return SolveBackward(LU, tmp);
		}
		public static IList<Point2D> SolveForward(BandMatrixD LU, IList<Point2D> rhs)
		{
			Point2D[] res = new Point2D[rhs.Count];
			int rowCount = LU.RowCount;
			for (int row = 0; row < rowCount; ++row)
			{
				Point2D rowRHS = rhs[row];
				for (int col = System.Math.Max(0, row - LU.lowerBandWidth); col < row; ++col)
				{
					rowRHS -= LU[row, col] * (Vector2D) res[col];
				}
				res[row] = rowRHS;
			}
			return res;
		}
		public static IList<Point2D> SolveBackward(BandMatrixD LU, IList<Point2D> rhs)
		{
			Point2D[] res = new Point2D[rhs.Count];
			int rowCount = LU.RowCount;
			for (int row = rowCount - 1; row >= 0; --row)
			{
				// The point is converted to a vector for the arithmetic and converted back on
				// assignment, since points only support adding or subtracting vector offsets.
				Vector2D rowRHS = (Vector2D) rhs[row];
				for (int col = row + 1;
					col < System.Math.Min(rowCount, row + LU.upperBandWidth + 1); ++col)
				{
					rowRHS -= LU[row, col] * (Vector2D) res[col];
				}
				// Check for zero pivot.
				double pivot = LU[row, row];
				if (pivot == 0.0)
				{
					return null;
				}
				res[row] = (Point2D) (rowRHS / pivot);
			}
			return res;
		}


		public static IList<Point3D> Solve(BandMatrixD LU, IList<Point3D> rhs)
		{
			IList<Point3D> tmp = SolveForward(LU, rhs);
			return SolveBackward(LU, tmp);
		}
		public static IList<Point3D> SolveForward(BandMatrixD LU, IList<Point3D> rhs)
		{
			Point3D[] res = new Point3D[rhs.Count];
			int rowCount = LU.RowCount;
			for (int row = 0; row < rowCount; ++row)
			{
				Point3D rowRHS = rhs[row];
				for (int col = System.Math.Max(0, row - LU.lowerBandWidth); col < row; ++col)
				{
					rowRHS -= LU[row, col] * (Vector3D) res[col];
				}
				res[row] = rowRHS;
			}
			return res;
		}
		public static IList<Point3D> SolveBackward(BandMatrixD LU, IList<Point3D> rhs)
		{
			Point3D[] res = new Point3D[rhs.Count];
			int rowCount = LU.RowCount;
			for (int row = rowCount - 1; row >= 0; --row)
			{
				Vector3D rowRHS = (Vector3D) rhs[row];
				for (int col = row + 1;
					col < System.Math.Min(rowCount, row + LU.upperBandWidth + 1); ++col)
				{
					rowRHS -= LU[row, col] * (Vector3D) res[col];
				}
				// Check for zero pivot.
				double pivot = LU[row, row];
				if (pivot == 0.0)
				{
					return null;
				}
				res[row] = (Point3D) (rowRHS / pivot);
			}
			return res;
		}


		/// <summary>
		/// Swaps two rows by swapping positions in the values array, checks if
		/// r0 > r1 to see if a correct swap is requested. Swap only safe if rows
		/// are within bandwidth distance.
		/// </summary>
		/// <param name="r0"></param>
		/// <param name="r1"></param>
		public void SwapRows(int r0, int r1)
		{
			if (r0 == r1)
			{
				return;
			}
			// Puts the rows in order so that r0 < r1 and rowDistance is positive.
			if (r1 < r0)
			{
				MathUtil.Swap(ref r0, ref r1);
			}
			// The row distance to be swapped, not row distance of the rows to
			// be swapped.
			int rowDistance = r1 - r0;
			// The band width of the individual rows to be swapped, and thus
			// also the amount of elements to be processed.
			int numElementsPerRow =
				values.GetLength(1) - rowDistance;
			// Zero out both row remainders.
			for (int i = 0; i < rowDistance; ++i)
			{
				values[r0, i] = 0;
				values[r1, numElementsPerRow + i] = 0;
			}
			for (int i = 0; i < numElementsPerRow; ++i)
			{
				// Index of the element out on the left.
				int j = i + rowDistance;

				(values[r1, i], values[r0, j]) = (values[r0, j], values[r1, i]);
			}
		}

		/// <summary>
		/// Converts this <see cref="BandMatrixD"/> to a full matrix.
		/// </summary>
		/// <returns>
		/// A matrix with the same values as <c>this</c> <see cref="BandMatrixD"/>.
		/// </returns>
		public MatrixD ToMatrixD()
		{
			int size = RowCount;
			MatrixD matrix = new MatrixD(new double[size, size]);
			for (int row = 0; row < size; ++row)
			{
				// Walks only the band columns of each row, clipped to the matrix edges; cells
				// outside the band stay at the zero of the new array.
				for (int col = System.Math.Max(0, row - lowerBandWidth);
					col < System.Math.Min(size, row + upperBandWidth + 1);
					++col)
				{
					matrix[row, col] = this[row, col];
				}
			}
			return matrix;
		}
		
		/// <summary>
		/// Multiply.
		/// </summary>
		/// <param name="m"></param>
		/// <param name="v"></param>
		/// <returns></returns>
		public static IList<Vector4D> operator *(BandMatrixD m,
			IList<Vector4D> v)
		{
			int vCount = v.Count;
			int rowCount = m.RowCount;
			// Only square products are supported: the vector length must equal the row count.
			if (vCount != rowCount)
			{
				throw new ArgumentException(
					"Vector size has to be the same as the matrix row count.");
			}

			// Zero vector of proper size.
			var res = new Vector4D[rowCount];
			for (int row = 0; row < rowCount; ++row)
			{
				var sum = Vector4D.Zero;
				int upperLimit = System.Math.Min(vCount,
					row + m.upperBandWidth + 1);
				for (int col = System.Math.Max(0, row - m.lowerBandWidth);
					col < upperLimit;
					++col)
				{
					sum += m[row, col] * v[col];
				}
				res[row] = sum;
			}

			return res;
		}

		/// <summary>
		/// Multiply.
		/// </summary>
		/// <param name="m"></param>
		/// <param name="v"></param>
		/// <returns></returns>
		public static IList<Point3D> operator *(BandMatrixD m,
			IList<Point3D> v)
		{
			int vCount = v.Count;
			int rowCount = m.RowCount;
			if (vCount != rowCount)
			{
				throw new ArgumentException(
					"Vector size has to be the same as the matrix row count.");
			}

			// Zero vector of proper size.
			var res = new Point3D[rowCount];
			for (int row = 0; row < rowCount; ++row)
			{
				var sum = Point3D.Zero;
				int upperLimit = System.Math.Min(vCount,
					row + m.upperBandWidth + 1);
				for (int col = System.Math.Max(0, row - m.lowerBandWidth);
					col < upperLimit;
					++col)
				{
					sum += m[row, col] * (Vector3D)v[col];
				}
				res[row] = sum;
			}

			return res;
		}

		/// <summary>
		/// Plain bitmap copy, ie. references to contained objects, as opposed to a deep copy of those.
		/// </summary>
		/// <returns></returns>
		public BandMatrixD Clone()
		{
			int rowCount = RowCount;
			BandMatrixD clone =
				new BandMatrixD(rowCount, lowerBandWidth, upperBandWidth);

			int maxElem = values.GetLength(1);
			for (int row = 0; row < rowCount; ++row)
			{
				for (int elemNr = 0; elemNr < maxElem; ++elemNr)
				{
					// The elements are doubles, so the new matrix shares no storage with this one.
					clone.values[row, elemNr] = values[row, elemNr];
				}
			}
			return clone;
		}

		#region Privates

		/// <summary>
		/// Bandelements in memory. WARNING: the first index is supposed to
		/// refer to a row.
		/// </summary>
		private double[, ] values;

		/// <summary>
		/// Number of lower off diagonals, excluding the diagonal.
		/// </summary>
		private int lowerBandWidth;
		
		/// <summary>
		/// Number of upper off diagonals, excluding the diagonal.
		/// </summary>
		private int upperBandWidth;

		#endregion
	}
}
