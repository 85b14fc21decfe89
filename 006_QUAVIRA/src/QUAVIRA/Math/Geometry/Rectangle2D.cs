using System;

namespace QUAVIRA.Math.Geometry
{
    /// <summary>
    /// An axis aligned rectangle from (X1, Y1) to (X2, Y2).
    /// </summary>
    [Serializable]
    public struct Rectangle2D
    {
        public double X1;
        public double Y1;
        public double X2;
        public double Y2;

        public Rectangle2D(double x1, double y1, double x2, double y2)
        {
            X1 = x1;
            Y1 = y1;
            X2 = x2;
            Y2 = y2;
        }

        public Rectangle2D(Point2D corner1, Point2D corner2)
            : this(corner1.X, corner1.Y, corner2.X, corner2.Y)
        {
        }

        /// <summary>
        /// The corner (X1, Y1).
        /// </summary>
        public Point2D Corner1
        {
            get { return new Point2D(X1, Y1); }
        }

        /// <summary>
        /// The corner (X2, Y2).
        /// </summary>
        public Point2D Corner2
        {
            get { return new Point2D(X2, Y2); }
        }

        /// <summary>
        /// Whether the point lies in the rectangle or on its border, whichever way its corners
        /// run.
        /// </summary>
        public bool IsInside(Point2D p)
        {
            return p.X >= System.Math.Min(X1, X2) && p.X <= System.Math.Max(X1, X2) &&
                p.Y >= System.Math.Min(Y1, Y2) && p.Y <= System.Math.Max(Y1, Y2);
        }

        public override string ToString()
        {
            return Point2D.Format(X1, Y1, X2, Y2);
        }
    }
}
