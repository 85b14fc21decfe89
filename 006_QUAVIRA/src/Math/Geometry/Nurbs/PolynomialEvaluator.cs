using System;

namespace QUAVIRA.Math.Geometry.Nurbs
{
    internal class PolynomialEvaluator
    {
        /// <summary>
        /// Evaluates a polynomial.
        /// </summary>
        /// <param name="coefs">Coöfficients of the polynomial, starting with the lowest order (the first element will by the constant term of the polynomial.</param>
        /// <param name="offset">Index of the highest order coefficient in the array.</param>
        /// <param name="parameter">The parameter to evaluate the polynomial at.</param>
        /// <returns>The value of the polynomial at the specified parameter.</returns>
        public static double EvaluatePolynomial(double[] coefs, int offset, double parameter)
        {
            double value = coefs[offset];
            // Coefficients above offset are ignored; offset 0 returns the constant term unchanged.
            for (int c = offset - 1; c >= 0; c--)
            {
                // Horner's rule: one multiply and one add per coefficient. For coefs {1, 2, 3},
                // offset 2, parameter 2: 3, then 3*2+2=8, then 8*2+1=17.
                value = value * parameter + coefs[c];
            }
            return value;
        }
    }
}
