/*
 * Holds a complex number as real and imaginary doubles and provides polar conversion, the
 * conjugate and arithmetic. Equality compares both parts exactly.
 */
using System;

namespace QUAVIRA.Math
{
    /// <summary>
    /// Complex number with double precision parts.
    /// </summary>
    [Serializable]
    public struct ComplexD
    {
        public static readonly ComplexD Zero = new ComplexD(0, 0);

        public double Real;
        public double Imaginary;

        public ComplexD(double real, double imaginary)
        {
            Real = real;
            Imaginary = imaginary;
        }

        /// <summary>
        /// Polar to Cartesian form; for example, modulus 2 with argument pi/2 gives about (0, 2).
        /// </summary>
        public static ComplexD FromModulusAndArgument(double modulus, double argument)
        {
            return new ComplexD(modulus * System.Math.Cos(argument), modulus * System.Math.Sin(argument));
        }

        public double GetModulus()
        {
            return System.Math.Sqrt(Real * Real + Imaginary * Imaginary);
        }

        public double GetModulusSquared()
        {
            return Real * Real + Imaginary * Imaginary;
        }

        /// <summary>
        /// Atan2 gives a value in [-pi, pi], and 0 for zero.
        /// </summary>
        public double GetArgument()
        {
            return System.Math.Atan2(Imaginary, Real);
        }

        public ComplexD GetConjugate()
        {
            return new ComplexD(Real, -Imaginary);
        }

        /// <summary>
        /// The real part of a * b, without forming the product.
        /// </summary>
        public static double MultiplyAndGetReal(ComplexD a, ComplexD b)
        {
            // Skips computing the imaginary part, which saves two products.
            return a.Real * b.Real - a.Imaginary * b.Imaginary;
        }

        public static ComplexD operator +(ComplexD a, ComplexD b)
        {
            return new ComplexD(a.Real + b.Real, a.Imaginary + b.Imaginary);
        }

        public static ComplexD operator -(ComplexD a, ComplexD b)
        {
            return new ComplexD(a.Real - b.Real, a.Imaginary - b.Imaginary);
        }

        public static ComplexD operator *(ComplexD a, ComplexD b)
        {
            return new ComplexD(a.Real * b.Real - a.Imaginary * b.Imaginary, a.Real * b.Imaginary + a.Imaginary * b.Real);
        }

        public static ComplexD operator *(double s, ComplexD a)
        {
            return new ComplexD(s * a.Real, s * a.Imaginary);
        }

        public static ComplexD operator *(ComplexD a, double s)
        {
            return new ComplexD(s * a.Real, s * a.Imaginary);
        }

        public static bool operator ==(ComplexD a, ComplexD b)
        {
            // Exact floating-point comparison, so a value with a NaN part is never equal, even to
            // itself.
            return a.Real == b.Real && a.Imaginary == b.Imaginary;
        }

        public static bool operator !=(ComplexD a, ComplexD b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is ComplexD && this == (ComplexD)obj;
        }

        public override int GetHashCode()
        {
            // Multiplying one part by 397 makes (a, b) and (b, a) usually hash differently.
            return Real.GetHashCode() ^ (Imaginary.GetHashCode() * 397);
        }

        public static ComplexD operator /(ComplexD a, ComplexD b)
        {
            // Multiplies by the conjugate of b and divides by the square of its modulus; for
            // example, (1+2i)/(3+4i) gives d = 25 and (11/25, 2/25) = (0.44, 0.08). When b is
            // zero, d is 0 and the parts follow IEEE division.
            double d = b.Real * b.Real + b.Imaginary * b.Imaginary;
            return new ComplexD((a.Real * b.Real + a.Imaginary * b.Imaginary) / d, (a.Imaginary * b.Real - a.Real * b.Imaginary) / d);
        }

        public override string ToString()
        {
            return Point2D.Format(Real, Imaginary);
        }
    }
}
