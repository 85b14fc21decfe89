/*
 * Exact fractions of BigIntegers, reduced at construction so equal values share one form, which
 * lets CompareTo cross-multiply. Each operator builds its result through the reducing constructor.
 * A finite double converts exactly.
 */
using System;
using System.Numerics;

namespace QUAVIRA.Math.Exact
{
    /// <summary>
    /// Exact rational number of two arbitrary size integers, kept in lowest terms with a positive
    /// denominator.
    /// </summary>
    [Serializable]
    public struct BigRational : IComparable<BigRational>
    {
        private readonly BigInteger numerator;
        private readonly BigInteger denominator;

        /// <summary>
        /// For example, (4, -6) becomes (-4, 6), and dividing both by the gcd 2 gives -2/3.
        /// </summary>
        public BigRational(BigInteger numerator, BigInteger denominator)
        {
            if (denominator.IsZero)
                throw new DivideByZeroException();
            if (denominator.Sign < 0)
            {
                numerator = -numerator;
                denominator = -denominator;
            }
            // A zero numerator has gcd equal to the denominator, so every zero becomes 0/1.
            BigInteger gcd = BigInteger.GreatestCommonDivisor(numerator, denominator);
            this.numerator = numerator / gcd;
            this.denominator = denominator / gcd;
        }

        /// <summary>
        /// The exact value of a finite double.
        /// </summary>
        public BigRational(double value)
        {
            if (double.IsNaN(value) || double.IsInfinity(value))
                throw new ArgumentOutOfRangeException("value");
            // IEEE 754 layout: a sign bit, an 11-bit biased exponent and 52 fraction bits.
            long bits = BitConverter.DoubleToInt64Bits(value);
            bool negative = bits < 0;
            int exponent = (int)((bits >> 52) & 0x7FF);
            long mantissa = bits & 0xFFFFFFFFFFFFFL;
            // Exponent field 0 marks a subnormal, which has no implicit leading 1 and the same
            // scale as field 1.
            if (exponent == 0)
                exponent++;
            else
                mantissa |= 1L << 52;
            // 1075 is the exponent bias 1023 plus the 52 fraction bits, giving value = mantissa *
            // 2^exponent. For example, 0.5 has field 1022 and mantissa 2^52, so the result is 2^52
            // / 2^53, which reduces to 1/2.
            exponent -= 1075;
            BigInteger n = negative ? -(BigInteger)mantissa : mantissa;
            BigInteger d = BigInteger.One;
            if (exponent > 0)
                n <<= exponent;
            else
                d <<= -exponent;
            this = new BigRational(n, d);
        }

        private BigInteger Denominator
        {
            // A default struct has a zero denominator; treating it as one makes
            // default(BigRational) equal 0/1.
            get { return denominator.IsZero ? BigInteger.One : denominator; }
        }

        public double ToDouble()
        {
            return (double)numerator / (double)Denominator;
        }

        public static BigRational operator +(BigRational a, BigRational b)
        {
            return new BigRational(a.numerator * b.Denominator + b.numerator * a.Denominator, a.Denominator * b.Denominator);
        }

        public static BigRational operator -(BigRational a, BigRational b)
        {
            return new BigRational(a.numerator * b.Denominator - b.numerator * a.Denominator, a.Denominator * b.Denominator);
        }

        public static BigRational operator *(BigRational a, BigRational b)
        {
            return new BigRational(a.numerator * b.numerator, a.Denominator * b.Denominator);
        }

        public static BigRational operator /(BigRational a, BigRational b)
        {
            // Dividing by zero gives a zero denominator, which the constructor rejects with
            // DivideByZeroException.
            return new BigRational(a.numerator * b.Denominator, a.Denominator * b.numerator);
        }

        public int CompareTo(BigRational other)
        {
            // Cross-multiplying keeps the order right because both denominators are positive.
            return (numerator * other.Denominator).CompareTo(other.numerator * Denominator);
        }

        public static bool operator <(BigRational a, BigRational b)
        {
            return a.CompareTo(b) < 0;
        }

        public static bool operator >(BigRational a, BigRational b)
        {
            return a.CompareTo(b) > 0;
        }

        public static bool operator <=(BigRational a, BigRational b)
        {
            return a.CompareTo(b) <= 0;
        }

        public static bool operator >=(BigRational a, BigRational b)
        {
            return a.CompareTo(b) >= 0;
        }

        public override string ToString()
        {
            return Denominator.IsOne ? numerator.ToString() : numerator + "/" + Denominator;
        }
    }
}
