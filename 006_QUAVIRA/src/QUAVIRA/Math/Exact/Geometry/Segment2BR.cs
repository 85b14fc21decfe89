using System;
using System.Collections.Generic;

namespace QUAVIRA.Math.Exact.Geometry
{
    /// <summary>
    /// Line segment with exact <see cref="BigRational"/> end points.
    /// </summary>
    [Serializable]
    public struct Segment2BR
    {
        public Point2BR Start;
        public Point2BR End;

        /// <summary>
        /// The segment between two points given by double coordinates, taken exactly.
        /// </summary>
        public Segment2BR(double startX, double startY, double endX, double endY)
        {
            Start = new Point2BR(new BigRational(startX), new BigRational(startY));
            End = new Point2BR(new BigRational(endX), new BigRational(endY));
        }

        public Vector2BR GetDelta()
        {
            return End - Start;
        }

        /// <summary>
        /// Where the two segments meet, as parameters along each (0 at Start, 1 at End). Crossing
        /// segments give one parameter each; collinear overlapping ones give the parameters of
        /// both ends of the overlap; segments that do not meet give none.
        /// </summary>
        public static void GetIntersectionParameters(Segment2BR a, Segment2BR b,
            out BigRational[] parameters, out BigRational[] otherParameters)
        {
            BigRational zero = new BigRational(0);
            BigRational one = new BigRational(1);
            Vector2BR da = a.GetDelta();
            Vector2BR db = b.GetDelta();
            Vector2BR ab = b.Start - a.Start;
            BigRational denominator = Vector2BR.CrossProduct(da, db);
            if (denominator.CompareTo(zero) != 0)
            {
                BigRational t = Vector2BR.CrossProduct(ab, db) / denominator;
                BigRational s = Vector2BR.CrossProduct(ab, da) / denominator;
                if (t >= zero && t <= one && s >= zero && s <= one)
                {
                    parameters = new[] { t };
                    otherParameters = new[] { s };
                    return;
                }
            }
            else if (Vector2BR.CrossProduct(ab, da).CompareTo(zero) == 0)
            {
                // Collinear: project b's ends on a and a's ends on b.
                List<BigRational> ts = new List<BigRational>();
                List<BigRational> ss = new List<BigRational>();
                BigRational daa = Dot(da, da);
                BigRational dbb = Dot(db, db);
                if (daa.CompareTo(zero) != 0 && dbb.CompareTo(zero) != 0)
                {
                    BigRational t0 = Dot(b.Start - a.Start, da) / daa;
                    BigRational t1 = Dot(b.End - a.Start, da) / daa;
                    BigRational low = Max(zero, Min(t0, t1));
                    BigRational high = Min(one, Max(t0, t1));
                    if (low <= high)
                    {
                        foreach (BigRational t in low.CompareTo(high) == 0 ? new[] { low } : new[] { low, high })
                        {
                            ts.Add(t);
                            Point2BR p = a.Start + t * da;
                            ss.Add(Dot(p - b.Start, db) / dbb);
                        }
                    }
                }
                parameters = ts.ToArray();
                otherParameters = ss.ToArray();
                return;
            }
            parameters = new BigRational[0];
            otherParameters = new BigRational[0];
        }

        private static BigRational Dot(Vector2BR u, Vector2BR v)
        {
            return u.X * v.X + u.Y * v.Y;
        }

        private static BigRational Min(BigRational a, BigRational b)
        {
            return a <= b ? a : b;
        }

        private static BigRational Max(BigRational a, BigRational b)
        {
            return a >= b ? a : b;
        }
    }
}
