/*
 * Grows a single-precision rectangle one point at a time. The first point sets both corners, and
 * each later point widens any side it lies beyond. Before any point, Min and Max hold the field
 * defaults.
 */
using System;

namespace QUAVIRA.Math
{
    /// <summary>
    /// Single-precision axis aligned 2D bounding rectangle, empty until the first point is added.
    /// </summary>
    [Serializable]
    public class Bounds2F
    {
        private Point2F min;
        private Point2F max;
        private bool initialized;

        public bool Initialized
        {
            get { return initialized; }
        }

        public Point2F Min
        {
            get { return min; }
        }

        public Point2F Max
        {
            get { return max; }
        }

        public Point2F Center
        {
            get { return new Point2F(0.5f * (min.X + max.X), 0.5f * (min.Y + max.Y)); }
        }

        public Vector2F Delta
        {
            // Width and height, built from the corners' parts.
            get { return new Vector2F(max.X - min.X, max.Y - min.Y); }
        }

        public void Update(float x, float y)
        {
            if (!initialized)
            {
                min = max = new Point2F(x, y);
                initialized = true;
                return;
            }
            // Comparisons with NaN are false, so a NaN part of a later point leaves the bounds
            // unchanged.
            if (x < min.X) min.X = x;
            if (x > max.X) max.X = x;
            if (y < min.Y) min.Y = y;
            if (y > max.Y) max.Y = y;
        }

        public void Update(System.Drawing.PointF p)
        {
            Update(p.X, p.Y);
        }
    }
}
