using System;
using System.Collections.Generic;

namespace QUAVIRA.Math.Geometry
{
    /// <summary>
    /// The B-spline basis functions of a degree over a knot vector, with their derivatives.
    /// </summary>
    public class BSplineD
    {
        private readonly int degree;
        private readonly IList<double> knots;

        public BSplineD(int degree, IList<double> knots)
        {
            this.degree = degree;
            this.knots = knots;
        }

        /// <summary>
        /// Knots for count control points: clamped and uniform (the curve runs from the first to
        /// the last control point), or uniform without clamping for a closed curve.
        /// </summary>
        public static double[] CreateDefaultKnotValues(int degree, int count, bool closed)
        {
            double[] result = new double[count + degree + 1];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = closed ? i : System.Math.Min(System.Math.Max(i - degree, 0), count - degree);
            }
            return result;
        }

        /// <summary>
        /// The derivatives of the basis functions that are non-zero on the knot span, up to order
        /// n: derivatives[k, j] is the k-th derivative of the function of control point
        /// span - degree + j at t (the algorithm of Piegl and Tiller).
        /// </summary>
        public void GetDerivativesBasisFunctions(int span, double t, int n, double[,] derivatives)
        {
            int p = degree;
            double[,] ndu = new double[p + 1, p + 1];
            double[] left = new double[p + 1];
            double[] right = new double[p + 1];
            ndu[0, 0] = 1.0;
            for (int j = 1; j <= p; j++)
            {
                left[j] = t - knots[span + 1 - j];
                right[j] = knots[span + j] - t;
                double saved = 0.0;
                for (int r = 0; r < j; r++)
                {
                    // Lower triangle: knot differences; upper: basis functions.
                    ndu[j, r] = right[r + 1] + left[j - r];
                    double temp = ndu[r, j - 1] / ndu[j, r];
                    ndu[r, j] = saved + right[r + 1] * temp;
                    saved = left[j - r] * temp;
                }
                ndu[j, j] = saved;
            }
            for (int j = 0; j <= p; j++)
                derivatives[0, j] = ndu[j, p];
            double[,] a = new double[2, p + 1];
            for (int r = 0; r <= p; r++)
            {
                int s1 = 0, s2 = 1;
                a[0, 0] = 1.0;
                for (int k = 1; k <= n; k++)
                {
                    double d = 0.0;
                    int rk = r - k, pk = p - k;
                    if (r >= k)
                    {
                        a[s2, 0] = a[s1, 0] / ndu[pk + 1, rk];
                        d = a[s2, 0] * ndu[rk, pk];
                    }
                    int j1 = rk >= -1 ? 1 : -rk;
                    int j2 = r - 1 <= pk ? k - 1 : p - r;
                    for (int j = j1; j <= j2; j++)
                    {
                        a[s2, j] = (a[s1, j] - a[s1, j - 1]) / ndu[pk + 1, rk + j];
                        d += a[s2, j] * ndu[rk + j, pk];
                    }
                    if (r <= pk)
                    {
                        a[s2, k] = -a[s1, k - 1] / ndu[pk + 1, r];
                        d += a[s2, k] * ndu[r, pk];
                    }
                    derivatives[k, r] = d;
                    int swap = s1; s1 = s2; s2 = swap;
                }
            }
            int factor = p;
            for (int k = 1; k <= n; k++)
            {
                for (int j = 0; j <= p; j++)
                    derivatives[k, j] *= factor;
                factor *= p - k;
            }
        }

        /// <summary>
        /// The point of the B-spline with the given control points at t in the knot span, by de
        /// Boor's algorithm (in homogeneous coordinates, so rational curves come out exact).
        /// </summary>
        internal static Vector4D Evaluate(int degree, Vector4D[] control, double[] knots, int span, double t)
        {
            Vector4D[] d = new Vector4D[degree + 1];
            for (int j = 0; j <= degree; j++)
                d[j] = control[span - degree + j];
            for (int r = 1; r <= degree; r++)
            {
                for (int j = degree; j >= r; j--)
                {
                    int i = span - degree + j;
                    double denominator = knots[i + degree + 1 - r] - knots[i];
                    double alpha = denominator == 0 ? 0 : (t - knots[i]) / denominator;
                    d[j] = (1 - alpha) * d[j - 1] + alpha * d[j];
                }
            }
            return d[degree];
        }
    }
}
