using System;
using System.Collections.Generic;

namespace QUAVIRA.Math
{
    /// <summary>
    /// Small numeric helpers.
    /// </summary>
    public static class MathUtil
    {
        /// <summary>
        /// Whether a and b differ by at most 1e-12, relative to the larger of them (absolute below 1).
        /// </summary>
        public static bool AreApproxEqual(double a, double b)
        {
            return AreApproxEqual(a, b, 1e-12 * System.Math.Max(1, System.Math.Max(System.Math.Abs(a), System.Math.Abs(b))));
        }

        public static bool AreApproxEqual(double a, double b, double tolerance)
        {
            return System.Math.Abs(a - b) <= tolerance;
        }

        public static int Compare(double a, double b)
        {
            return a < b ? -1 : (a > b ? 1 : 0);
        }

        public static void Swap<T>(ref T a, ref T b)
        {
            T t = a;
            a = b;
            b = t;
        }

        /// <summary>
        /// The angle brought into [0, 2 pi).
        /// </summary>
        public static double NormalizeAngleTwoPi(double angle)
        {
            double twoPi = 2 * System.Math.PI;
            angle %= twoPi;
            if (angle < 0)
                angle += twoPi;
            return angle >= twoPi ? 0 : angle;
        }

        /// <summary>
        /// Real roots of c[0] + c[1] x + c[2] x^2, appended to roots. The roots are computed in the
        /// form that avoids cancellation.
        /// </summary>
        public static void GetQuadraticPolynomialRoots(IList<double> c, IList<double> roots)
        {
            double a = c[2], b = c[1], k = c[0];
            if (a == 0)
            {
                if (b != 0)
                    roots.Add(-k / b);
                return;
            }
            double d = b * b - 4 * a * k;
            if (d < 0)
                return;
            if (d == 0)
            {
                roots.Add(-b / (2 * a));
                return;
            }
            double q = -0.5 * (b + System.Math.Sign(b == 0 ? 1 : b) * System.Math.Sqrt(d));
            roots.Add(q / a);
            roots.Add(q == 0 ? -q / a : k / q);
        }

        /// <summary>
        /// Real roots of c[0] + c[1] x + c[2] x^2 + c[3] x^3 (Cardano, with the trigonometric form for
        /// three real roots).
        /// </summary>
        public static IList<double> GetCubicPolynomialRoots(IList<double> c)
        {
            List<double> roots = new List<double>(3);
            if (c[3] == 0)
            {
                GetQuadraticPolynomialRoots(c, roots);
                return roots;
            }
            // x^3 + a x^2 + b x + k; with x = t - a/3: t^3 + p t + q.
            double a = c[2] / c[3], b = c[1] / c[3], k = c[0] / c[3];
            double shift = a / 3;
            double p = b - a * a / 3;
            double q = 2 * a * a * a / 27 - a * b / 3 + k;
            double discriminant = q * q / 4 + p * p * p / 27;
            if (discriminant > 0)
            {
                double s = System.Math.Sqrt(discriminant);
                roots.Add(Cbrt(-q / 2 + s) + Cbrt(-q / 2 - s) - shift);
            }
            else if (discriminant == 0)
            {
                double u = Cbrt(-q / 2);
                roots.Add(2 * u - shift);
                if (u != 0)
                    roots.Add(-u - shift);
            }
            else
            {
                double r = 2 * System.Math.Sqrt(-p / 3);
                double phi = System.Math.Acos(System.Math.Max(-1, System.Math.Min(1, 3 * q / (p * r))));
                for (int i = 0; i < 3; i++)
                    roots.Add(r * System.Math.Cos((phi - 2 * System.Math.PI * i) / 3) - shift);
            }
            return roots;
        }

        private static double Cbrt(double x)
        {
            return x < 0 ? -System.Math.Pow(-x, 1.0 / 3) : System.Math.Pow(x, 1.0 / 3);
        }
    }
}
