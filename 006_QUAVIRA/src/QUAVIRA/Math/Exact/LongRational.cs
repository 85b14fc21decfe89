/*
 * Represents a rational number as two longs reduced by their greatest common divisor, with the
 * sign carried in the numerator. The default value has both fields zero, and Denominator reports 1
 * for it, so it acts as 0/1. Every operator builds its result through the two-argument
 * constructor, so each result comes out normalized, and all products and sums are checked, so an
 * overflow throws OverflowException. Comparison subtracts and reads the sign of the difference's
 * numerator.
 */
using System;

namespace QUAVIRA.Math.Exact
{
    /// <summary>
    /// Exact rational number of two 64 bit integers, kept in lowest terms with a positive
    /// denominator. Arithmetic is checked: a result that does not fit throws OverflowException.
    /// </summary>
    [Serializable]
    public struct LongRational : IComparable<LongRational>
    {
        private readonly long numerator;
        private readonly long denominator;

        public LongRational(long value)
        {
            numerator = value;
            denominator = 1;
        }

        public LongRational(long numerator, long denominator)
        {
            if (denominator == 0)
                throw new DivideByZeroException();
            // Moving the sign into the numerator keeps the denominator positive, which CompareTo
            // and IsNegative rely on.
            if (denominator < 0)
            {
                numerator = checked(-numerator);
                denominator = checked(-denominator);
            }
            // Example: 6/-4 becomes -6/4, gcd(6, 4) = 2, which gives -3/2. A zero numerator makes
            // the gcd equal to the denominator, so zero is always stored as 0/1.
            long gcd = Gcd(System.Math.Abs(numerator), denominator);
            this.numerator = numerator / gcd;
            this.denominator = denominator / gcd;
        }

        public long Numerator
        {
            get { return numerator; }
        }

        /// <summary>
        /// The denominator, 1 for the default value (zero).
        /// </summary>
        public long Denominator
        {
            get { return denominator == 0 ? 1 : denominator; }
        }

        public bool IsZero
        {
            get { return numerator == 0; }
        }

        public bool IsNegative
        {
            get { return numerator < 0; }
        }

        public double ToDouble()
        {
            // Dividing by Denominator rather than the field makes the default value give 0 instead
            // of NaN.
            return (double)numerator / Denominator;
        }

        private static long Gcd(long a, long b)
        {
            while (b != 0)
            {
                long t = a % b;
                a = b;
                b = t;
            }
            return a == 0 ? 1 : a;
        }

        public static implicit operator LongRational(long value)
        {
            return new LongRational(value);
        }

        public static LongRational operator +(LongRational a, LongRational b)
        {
            // Both sides are cross-multiplied through Denominator, so a default operand counts as
            // 0/1. Example: 1/2 + 1/3 = (3 + 2)/6 = 5/6.
            return new LongRational(checked(a.numerator * b.Denominator + b.numerator * a.Denominator),
                checked(a.Denominator * b.Denominator));
        }

        public static LongRational operator -(LongRational a, LongRational b)
        {
            return new LongRational(checked(a.numerator * b.Denominator - b.numerator * a.Denominator),
                checked(a.Denominator * b.Denominator));
        }

        public static LongRational operator *(LongRational a, LongRational b)
        {
            return new LongRational(checked(a.numerator * b.numerator), checked(a.Denominator * b.Denominator));
        }

        public int CompareTo(LongRational other)
        {
            // Going through subtraction means that comparing values far apart can throw
            // OverflowException.
            return (this - other).numerator.CompareTo(0L);
        }

        public override string ToString()
        {
            return Denominator == 1 ? numerator.ToString() : numerator + "/" + Denominator;
        }
    }
}
