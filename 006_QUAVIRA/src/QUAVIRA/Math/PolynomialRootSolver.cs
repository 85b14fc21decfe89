/*
 * Finds the real roots of a real polynomial given by coefficients in ascending order of power and
 * appends them to the caller's list. Degrees one to three are solved in closed form through
 * MathUtil. Higher degrees are copied into descending order and reduced one root at a time. Each
 * reduction runs a damped Newton search over complex numbers, then divides out either a real
 * linear factor, whose root is reported, or a conjugate quadratic factor, whose roots are not. The
 * leftover quadratic or cubic is solved by SolveQuadratic or SolveCubic, which read the same
 * descending array.
 */
namespace QUAVIRA.Math
{
    using System;
    using System.Collections.Generic;
    using QUAVIRA.Math;

    internal class PolynomialRootSolver
    {
        /// <summary>
        /// Omega and OmegaSquared are the two non-real cube roots of unity, set in the static
        /// constructor; SolveCubic uses them to rotate one cube root into the other two roots.
        /// </summary>
        private static readonly ComplexD Omega;
        private static readonly ComplexD OmegaConjugate;
        private static readonly ComplexD OmegaSquared;
        private static readonly ComplexD OmegaSquaredConjugate;
        /// <summary>
        /// Relative rounding unit used in the Newton search's stopping and stagnation tests and in
        /// ComputeErrorBound.
        /// </summary>
        private static readonly double Epsilon = System.Math.Pow(2.0, -106.0);

        /// <summary>
        /// coefficients[i] is the coefficient of x^i. Fewer than two entries or a zero last entry
        /// throws before any root is added. Real roots are appended in the order found, and
        /// existing entries in outRoots are kept.
        /// </summary>
        public static void FindRoots(IList<double> coefficients, IList<double> outRoots, double precision)
        {
            if (outRoots == null)
            {
                throw new ArgumentNullException("outRoots");
            }
            if (coefficients.Count < 2)
            {
                throw new ArgumentException("Degenerate polynomial of degree one.");
            }
            if (coefficients[coefficients.Count - 1] == 0.0)
            {
                throw new ArgumentException("Zero leading coefficient.");
            }
            if (coefficients.Count == 2)
            {
                outRoots.Add(-coefficients[0] / coefficients[1]);
                return;
            }
            if (coefficients.Count == 3)
            {
                MathUtil.GetQuadraticPolynomialRoots(coefficients, outRoots);
                return;
            }
            if (coefficients.Count == 4)
            {
                IList<double> cubicPolynomialRoots = MathUtil.GetCubicPolynomialRoots(coefficients);
                for (int j = 0; j < cubicPolynomialRoots.Count; j++)
                {
                    outRoots.Add(cubicPolynomialRoots[j]);
                }
                return;
            }

            int degree = coefficients.Count - 1;
            // reversed holds the highest power first, so reversed[0] is the leading coefficient
            // and reversed[degree] the constant. For 2 - 3x + x^2 + x^4, the list [2,-3,1,0,1]
            // becomes [1,0,1,-3,2].
            double[] reversed = new double[coefficients.Count];
            for (int k = degree; k >= 0; k--)
            {
                reversed[k] = coefficients[degree - k];
            }
            // Sized for the starting degree and refilled on every pass; entries above the current
            // degree go stale but are not read.
            double[] derivative = new double[coefficients.Count - 1];
            // Each pass removes one real root or one conjugate pair, lowering the degree by 1 or
            // 2, so the loop ends at degree 3 or 2.
            while (degree > 3)
            {
                for (int index = 0; index < degree; index++)
                {
                    // The derivative stays in descending order: the term of power degree-index is
                    // multiplied by that power.
                    derivative[index] = reversed[index] * (double)(degree - index);
                }
                double startRadius = ComputeStartRadius(degree, reversed);
                ComplexD previousZ = ComplexD.Zero;
                // The search starts from the origin. There |P|^2 is the squared constant and P' is
                // the linear coefficient, which seed the previous-point state for the first
                // curvature estimate.
                double previousValue = reversed[degree] * reversed[degree];
                double lastValue = previousValue;
                ComplexD previousF = new ComplexD(reversed[degree - 1], 0.0);
                // The first move takes the sign of the Newton step from 0, -P(0)/P'(0), but the
                // next line replaces its length with the start radius.
                ComplexD z = new ComplexD((reversed[degree - 1] == 0.0) ? 1.0 : (-reversed[degree] / reversed[degree - 1]), 0.0);
                z = new ComplexD(System.Math.Sign(z.Real) * startRadius, 0.0);
                ComplexD step = z;
                ComplexD f = Evaluate(degree, reversed, z);
                double value = f.GetModulusSquared();
                // The first step is capped at 2.5 start radii; later the cap is five times the
                // last Newton step length.
                double maxStep = 2.5 * startRadius;
                double stepSize = step.GetModulus();
                // Initial stopping level, 4 n^2 |P(0)|^2 Epsilon; stage two replaces it with a
                // rounding bound at z.
                double tolerance = 4.0 * degree * degree * previousValue * Epsilon;
                bool stage1 = true;
                int iterations = 0;
                // Ends when the step no longer changes z in floating point, when |P(z)|^2 reaches
                // the tolerance, or after 50 iterations; the final z is deflated in every case.
                while ((z.Real + step.Real != z.Real || z.Imaginary + step.Imaginary != z.Imaginary) && value > tolerance && iterations < 50)
                {
                    ComplexD df = Evaluate(degree - 1, derivative, z);
                    double dfSquared = df.GetModulusSquared();
                    if (dfSquared != 0.0)
                    {
                        // Newton step f/f', computed as f times the conjugate of f' divided by
                        // |f'|^2.
                        step = new ComplexD(((f.Real * df.Real) + (f.Imaginary * df.Imaginary)) / dfSquared, ((f.Imaginary * df.Real) - (f.Real * df.Imaginary)) / dfSquared);
                        ComplexD derivativeChange = previousF - df;
                        ComplexD positionChange = previousZ - z;
                        // Estimate of |f''|^2 from the change in f' between the last two points.
                        // Stage two, pure Newton, is taken only when this says Newton converges
                        // from here.
                        double ratio = derivativeChange.GetModulusSquared() / positionChange.GetModulusSquared();
                        // lastValue is |P|^2 at the plain Newton point of the previous iteration.
                        // If the line search then moved z elsewhere, the two differ and the search
                        // stays in stage one.
                        if (value != lastValue)
                        {
                            stage1 = true;
                        }
                        else
                        {
                            stage1 = ratio * value > 0.25 * dfSquared * dfSquared;
                        }
                        stepSize = step.GetModulus();
                        // An overlong step is turned about 53 degrees and cut to exactly the cap.
                        // The next cap comes from the unclamped length: a Newton step of 3 against
                        // a cap of 2 is cut to 2, and the next cap is 15.
                        if (stepSize > maxStep)
                        {
                            step = RotateAndScale(step, maxStep / stepSize);
                        }
                        maxStep = stepSize * 5.0;
                    }
                    else
                    {
                        // With f' zero there is no Newton direction, so the previous step is
                        // turned and lengthened fivefold to leave that point.
                        step = RotateAndScale(step, 5.0);
                    }
                    previousZ = z;
                    previousValue = value;
                    previousF = df;
                    bool retry;
                    do
                    {
                        retry = false;
                        z = previousZ - step;
                        f = Evaluate(degree, reversed, z);
                        // lastValue keeps the value before any line search, so the next iteration
                        // can tell whether the search changed it.
                        lastValue = value = f.GetModulusSquared();
                        if (stage1)
                        {
                            ComplexD trial = z;
                            // Stage one line search: if the trial made |P|^2 worse, halve the step
                            // back toward previousZ; otherwise keep stepping further the same way.
                            // It takes at most degree extra evaluations and stops at the first one
                            // that does not improve.
                            bool increasing = value > previousValue;
                            for (int k = 1; k <= degree; k++)
                            {
                                if (increasing)
                                {
                                    step *= 0.5;
                                    trial = previousZ - step;
                                }
                                else
                                {
                                    trial -= step;
                                }
                                ComplexD trialF = Evaluate(degree, reversed, trial);
                                double trialValue = trialF.GetModulusSquared();
                                if (trialValue >= value)
                                {
                                    break;
                                }
                                value = trialValue;
                                f = trialF;
                                z = trial;
                                // After two improving halvings, leaving a quarter of the original
                                // step, the step is turned and halved once more. The resulting
                                // point, an eighth of the original length away, is taken without
                                // comparing values.
                                if (increasing && k == 2)
                                {
                                    step = RotateAndScale(step, 0.5);
                                    z = previousZ - step;
                                    f = Evaluate(degree, reversed, z);
                                    value = f.GetModulusSquared();
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // Stage two skips the line search. The stopping level becomes the
                            // rounding bound of P at z, so the loop ends once |P(z)|^2 is within
                            // evaluation noise.
                            tolerance = ComputeErrorBound(degree, reversed, z);
                        }
                        // When the step is below the resolution of z and brought no gain, z
                        // returns to previousZ and the step is turned and halved. The search
                        // retries unless that step no longer moves z.
                        if (stepSize < z.GetModulus() * Epsilon && value >= previousValue)
                        {
                            z = previousZ;
                            step = RotateAndScale(step, 0.5);
                            if (z + step != z)
                            {
                                retry = true;
                            }
                        }
                    }
                    while (retry);
                    iterations++;
                }
                // z is treated as real if dropping its imaginary part leaves |P| no larger; only
                // then is a root reported.
                ComplexD realZ = new ComplexD(z.Real, 0.0);
                ComplexD realF = Evaluate(degree, reversed, realZ);
                if (realF.GetModulusSquared() <= value)
                {
                    outRoots.Add(z.Real);
                    degree = DeflateReal(degree, reversed, z.Real);
                }
                else
                {
                    // A complex z removes itself and its conjugate through x^2 - 2Re(z)x + |z|^2;
                    // neither root is appended.
                    degree = DeflateComplexPair(degree, reversed, z);
                }
            }
            if (degree == 1)
            {
                outRoots.Add(-reversed[1] / reversed[0]);
            }
            else if (degree == 2)
            {
                // The remaining coefficients are still highest power first, which is the order
                // SolveQuadratic and SolveCubic read.
                SolveQuadratic(reversed, outRoots);
            }
            else if (degree == 3)
            {
                IList<double> list = SolveCubic(reversed);
                for (int k = 0; k < list.Count; k++)
                {
                    outRoots.Add(list[k]);
                }
            }
        }

        /// <summary>
        /// a holds the leading, middle and constant coefficients in that order.
        /// </summary>
        private static void SolveQuadratic(IList<double> a, IList<double> outRoots)
        {
            double num = a[0];
            double num3 = a[1];
            double num4 = a[2];
            double num5 = (num3 * num3) - ((4.0 * num) * num4);
            // A negative discriminant adds nothing, zero adds the double root once, and a positive
            // one adds two roots.
            if (num5 < 0.0)
            {
                return;
            }
            if (num5 == 0.0)
            {
                outRoots.Add(-num3 / (2.0 * num));
                return;
            }
            double num7 = System.Math.Sqrt(num5);
            double num6 = 2.0 * num;
            outRoots.Add((-num3 - num7) / num6);
            outRoots.Add((-num3 + num7) / num6);
        }

        /// <summary>
        /// Cardano's formula for a cubic given highest power first in a[0..3], returning only real
        /// roots. The discriminant here equals -27 a3^2 times the cubic's discriminant. Negative
        /// means three distinct real roots, positive means one real root, and values within a small
        /// tolerance of zero mean repeated roots.
        /// </summary>
        private static IList<double> SolveCubic(IList<double> a)
        {
            double a3 = a[0];
            if (a3 == 0.0)
            {
                throw new ArgumentException("Zero leading coefficient.");
            }
            double a2 = a[1];
            double a1 = a[2];
            double a0 = a[3];
            double a2Squared = a2 * a2;
            double a3a1 = a3 * a1;
            double a3a0 = a3 * a0;
            double delta0 = a2Squared - (3.0 * a3a1);
            double delta1 = (a2 * ((2.0 * a2Squared) - (9.0 * a3a1))) + ((27.0 * a3) * a3a0);
            double discriminant = (delta1 * delta1) - (((4.0 * delta0) * delta0) * delta0);
            double[] roots;
            if (discriminant < -8.8817841970012523E-16)
            {
                double root = System.Math.Sqrt(-discriminant);
                ComplexD c = new ComplexD(0.5 * delta1, 0.5 * root);
                // In this case |c|^2 equals delta0^3, so the sixth root of |c|^2 is the cube-root
                // modulus and |u|^2 equals delta0; hence delta0/u is the conjugate v. Each root is
                // -(a2 + w + conj(w))/(3 a3) for w = u, Omega u and OmegaSquared u, which is real.
                double modulus = System.Math.Pow(c.GetModulusSquared(), 0.16666666666666666);
                double argument = c.GetArgument();
                ComplexD u = ComplexD.FromModulusAndArgument(modulus, 0.33333333333333331 * argument);
                ComplexD v = u.GetConjugate();
                double s = -1.0 / (3.0 * a3);
                roots = new double[]
                {
                    s * ((a2 + u.Real) + v.Real),
                    s * ((a2 + ComplexD.MultiplyAndGetReal(Omega, u)) + ComplexD.MultiplyAndGetReal(OmegaConjugate, v)),
                    s * ((a2 + ComplexD.MultiplyAndGetReal(OmegaSquared, u)) + ComplexD.MultiplyAndGetReal(OmegaSquaredConjugate, v))
                };
            }
            else if (discriminant > 8.8817841970012523E-16)
            {
                double root = System.Math.Sqrt(discriminant);
                double num14 = 0.5 * (delta1 + root);
                double num15 = 0.5 * (delta1 - root);
                // Math.Pow returns NaN for a negative base with a fractional exponent, so the
                // magnitude is rooted and the sign restored. The two values before rooting
                // multiply to delta0^3.
                num14 = (num14 < 0.0) ? -System.Math.Pow(-num14, 0.33333333333333331) : System.Math.Pow(num14, 0.33333333333333331);
                num15 = (num15 < 0.0) ? -System.Math.Pow(-num15, 0.33333333333333331) : System.Math.Pow(num15, 0.33333333333333331);
                roots = new double[] { -(a2 + num14 + num15) / (3.0 * a3) };
            }
            else if (MathUtil.AreApproxEqual(delta0, 0.0, 8.8817841970012523E-16))
            {
                // delta0 and the discriminant both near zero mean a triple root.
                roots = new double[] { -a2 / (3.0 * a3) };
            }
            else
            {
                // Only the discriminant near zero means a double root, listed once, then the
                // simple root.
                roots = new double[]
                {
                    ((9.0 * a3a0) - (a2 * a1)) / (2.0 * delta0),
                    (((4.0 * a2) * a3a1) - ((9.0 * a3) * a3a0) - (a2 * a2Squared)) / (a3 * delta0)
                };
            }
            return roots;
        }

        /// <summary>
        /// Half the smallest (|constant| / |b[k]|)^(1/(degree-k)) over nonzero b[k], computed with
        /// logarithms. For x^4 - 16 only k = 0 counts, giving (16/1)^(1/4) = 2 and a radius of 1.
        /// </summary>
        private static double ComputeStartRadius(int degree, IList<double> b)
        {
            double num = System.Math.Log(System.Math.Abs(b[degree]));
            double num6 = System.Math.Exp((num - System.Math.Log(System.Math.Abs(b[0]))) / ((double)degree));
            for (int num7 = 1; num7 < degree; num7++)
            {
                if (b[num7] != 0.0)
                {
                    double num8 = System.Math.Exp((num - System.Math.Log(System.Math.Abs(b[num7]))) / ((double)(degree - num7)));
                    if (num8 < num6)
                    {
                        num6 = num8;
                    }
                }
            }
            num6 = 0.5 * num6;
            return num6;
        }

        /// <summary>
        /// Multiplies a by the unit number 0.6 + 0.8i and then by b: a turn of about 53 degrees
        /// with the length scaled by b.
        /// </summary>
        private static ComplexD RotateAndScale(ComplexD a, double b)
        {
            return new ComplexD(((a.Real * 0.6) - (a.Imaginary * 0.8)) * b, ((a.Real * 0.8) + (a.Imaginary * 0.6)) * b);
        }

        /// <summary>
        /// Evaluates the descending polynomial b at complex d with real arithmetic only. The
        /// recurrence divides by x^2 - 2Re(d)x + |d|^2, which vanishes at d, and the last two
        /// values give the remainder at d. For degree 1 the loop is skipped and the result is b[0]d
        /// + b[1].
        /// </summary>
        private static ComplexD Evaluate(int degree, IList<double> b, ComplexD d)
        {
            double num = -2.0 * d.Real;
            double num3 = d.GetModulusSquared();
            double num7 = 0.0;
            double num5 = b[0];
            for (int num10 = 1; num10 < degree; num10++)
            {
                double num8 = (b[num10] - (num * num5)) - (num3 * num7);
                num7 = num5;
                num5 = num8;
            }
            return new ComplexD(b[degree] + (d.Real * num5) - (num3 * num7), d.Imaginary * num5);
        }

        /// <summary>
        /// Repeats the recurrence of Evaluate while summing the magnitudes of its values, weighted
        /// by powers of |d|. The sum is scaled by Epsilon into a rounding error bound and squared
        /// to compare with |P(z)|^2.
        /// </summary>
        private static double ComputeErrorBound(int degree, IList<double> b, ComplexD d)
        {
            double num = -2.0 * d.Real;
            double num3 = d.GetModulusSquared();
            double num9 = System.Math.Sqrt(num3);
            double num10 = 0.0;
            double num8 = b[0];
            double max = System.Math.Abs(num8) * 0.7777777777777778;
            double num7;
            for (int num5 = 1; num5 < degree; num5++)
            {
                num7 = (b[num5] - (num * num8)) - (num3 * num10);
                num10 = num8;
                num8 = num7;
                max = (num9 * max) + System.Math.Abs(num7);
            }
            num7 = (b[degree] + (d.Real * num8)) - (num3 * num10);
            max = (num9 * max) + System.Math.Abs(num7);
            max = ((9.0 * max) - (7.0 * (System.Math.Abs(num7) + (System.Math.Abs(num8) * num9))) + ((System.Math.Abs(d.Real) * System.Math.Abs(num8)) * 2.0)) * Epsilon;
            return max * max;
        }

        /// <summary>
        /// Synthetic division by x - d in place, with the quotient in b[0..degree-1] and the
        /// remainder dropped. For x^2 - 3x + 2 and d = 1, [1,-3,2] becomes [1,-2], that is x - 2.
        /// </summary>
        private static int DeflateReal(int degree, IList<double> b, double d)
        {
            double num2 = 0.0;
            for (int num = 0; num < degree; num++)
            {
                num2 = (num2 * d) + b[num];
                b[num] = num2;
            }
            return degree - 1;
        }

        /// <summary>
        /// Divides in place by x^2 - 2Re(d)x + |d|^2, leaving the quotient in b[0..degree-2] and
        /// dropping both remainder terms. For x^4 - 1 and d = i, [1,0,0,0,-1] becomes [1,0,-1],
        /// that is x^2 - 1.
        /// </summary>
        private static int DeflateComplexPair(int degree, IList<double> b, ComplexD d)
        {
            double num3 = -2.0 * d.Real;
            double num = d.GetModulusSquared();
            b[1] = b[1] - (num3 * b[0]);
            for (int num2 = 2; num2 < (degree - 1); num2++)
            {
                b[num2] = (b[num2] - (num3 * b[num2 - 1])) - (num * b[num2 - 2]);
            }
            return degree - 2;
        }

        static PolynomialRootSolver()
        {
            // OmegaSquared is the conjugate of Omega, so the two conjugate fields hold the same
            // two values swapped.
            Omega = new ComplexD(-0.5, 0.5 * System.Math.Sqrt(3.0));
            OmegaConjugate = Omega.GetConjugate();
            OmegaSquared = new ComplexD(-0.5, -0.5 * System.Math.Sqrt(3.0));
            OmegaSquaredConjugate = OmegaSquared.GetConjugate();
        }
    }
}
