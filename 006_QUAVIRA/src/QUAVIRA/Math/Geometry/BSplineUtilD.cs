using System.Collections.Generic;

namespace QUAVIRA.Math.Geometry
{
    /// <summary>
    /// Knot vector helpers for B-spline curves with double precision knots.
    /// </summary>
    public static class BSplineUtilD
    {
        /// <summary>
        /// A flattening epsilon as a distance: a negative epsilon is relative, its size times
        /// the size of the bounds (the length of their diagonal); others are already absolute.
        /// </summary>
        public static double GetAbsoluteEpsilonFromRelativeEpsilon(double epsilon, IBounds3D bounds)
        {
            return epsilon < 0 ? -epsilon * bounds.GetLength() : epsilon;
        }

        /// <summary>
        /// The index k of the last knot not above u (knots[k] &lt;= u &lt; knots[k + 1] inside the
        /// range), and in multiplicity how often u occurs as a knot.
        /// </summary>
        public static int GetKnotIndex(double u, IList<double> knots, int degree, out int multiplicity)
        {
            int low = 0;
            int high = knots.Count - 1;
            if (u >= knots[high])
            {
                low = high;
            }
            else
            {
                // Binary search for the last knot <= u.
                while (high - low > 1)
                {
                    int mid = (low + high) / 2;
                    if (knots[mid] <= u)
                        low = mid;
                    else
                        high = mid;
                }
            }
            multiplicity = 0;
            for (int i = low; i >= 0 && knots[i] == u; i--)
                multiplicity++;
            return low;
        }

        /// <summary>
        /// The span index of u for a curve with controlPointCount control points: the k in
        /// [degree, controlPointCount - 1] with knots[k] &lt;= u &lt; knots[k + 1]; the last span
        /// at the end of the range.
        /// </summary>
        public static int GetKnotSpanIndex(double u, int degree, IList<double> knots, int controlPointCount)
        {
            int n = controlPointCount - 1;
            if (u >= knots[n + 1])
                return n;
            if (u <= knots[degree])
                return degree;
            int low = degree;
            int high = n + 1;
            int mid = (low + high) / 2;
            while (u < knots[mid] || u >= knots[mid + 1])
            {
                if (u < knots[mid])
                    high = mid;
                else
                    low = mid;
                mid = (low + high) / 2;
            }
            return mid;
        }

        public static int GetKnotSpanIndex(double u, IList<double> knots, int degree)
        {
            return GetKnotSpanIndex(u, degree, knots, knots.Count - degree - 1);
        }

        /// <summary>
        /// The degree + 1 basis functions that are non-zero at u in the given span, written to
        /// basis[0..degree] (Cox-de Boor).
        /// </summary>
        public static void EvaluateBasisFunctions(int span, double u, int degree, IList<double> knots, double[] basis)
        {
            double[] left = new double[degree + 1];
            double[] right = new double[degree + 1];
            basis[0] = 1.0;
            for (int j = 1; j <= degree; j++)
            {
                left[j] = u - knots[span + 1 - j];
                right[j] = knots[span + j] - u;
                double saved = 0.0;
                for (int r = 0; r < j; r++)
                {
                    double temp = basis[r] / (right[r + 1] + left[j - r]);
                    basis[r] = saved + right[r + 1] * temp;
                    saved = left[j - r] * temp;
                }
                basis[j] = saved;
            }
        }

        /// <summary>
        /// How many knots equal the knot at index.
        /// </summary>
        public static int GetKnotMultiplicity(int index, IList<double> knots)
        {
            double knot = knots[index];
            int first = index;
            while (first > 0 && knots[first - 1] == knot)
                first--;
            int last = index;
            while (last < knots.Count - 1 && knots[last + 1] == knot)
                last++;
            return last - first + 1;
        }
    }
}
