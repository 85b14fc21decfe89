using System;

namespace QUAVIRA.Math
{
    /// <summary>
    /// A counterclockwise interval of angles in radians, from its start to its end angle; an end
    /// below the start wraps through 2 pi.
    /// </summary>
    [Serializable]
    public struct AngleIntervalD
    {
        private const double TwoPi = 2 * System.Math.PI;

        public double Start;
        public double End;

        public AngleIntervalD(double start, double end)
        {
            Start = start;
            End = end;
        }

        /// <summary>
        /// The counterclockwise sweep from start to end, in [0, 2 pi).
        /// </summary>
        public double Sweep
        {
            get { return MathUtil.NormalizeAngleTwoPi(End - Start); }
        }

        /// <summary>
        /// Whether the angle lies in the interval, both ends included.
        /// </summary>
        public bool Contains(double angle)
        {
            double sweep = Sweep;
            double offset = MathUtil.NormalizeAngleTwoPi(angle - Start);
            // An angle a rounding step below the start counts as the start.
            return offset <= sweep || TwoPi - offset < 1e-12;
        }
    }
}
