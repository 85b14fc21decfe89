using System;

namespace QUAVIRA.Math
{
    /// <summary>
    /// A 2D size: the width in X and the height in Y.
    /// </summary>
    [Serializable]
    public struct Size2D
    {
        public double X;
        public double Y;

        public Size2D(double x, double y)
        {
            X = x;
            Y = y;
        }

        public override string ToString()
        {
            return Point2D.Format(X, Y);
        }
    }
}
