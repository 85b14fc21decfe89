using System;
using System.Collections.Generic;

namespace QUAVIRA.Math
{
    /// <summary>
    /// Axis aligned 2D bounding rectangle, empty until the first point is added.
    /// </summary>
    [Serializable]
    public class Bounds2D
    {
        private Point2D min = Point2D.NaN;
        private Point2D max = Point2D.NaN;
        private bool initialized;

        public Bounds2D()
        {
        }

        public Bounds2D(Bounds2D bounds)
        {
            CopyFrom(bounds);
        }

        /// <summary>
        /// The bounds of the two points.
        /// </summary>
        public Bounds2D(Point2D p1, Point2D p2)
        {
            Update(p1);
            Update(p2);
        }

        /// <summary>
        /// Whether any point has been added.
        /// </summary>
        public bool Initialized
        {
            get { return initialized; }
        }

        /// <summary>
        /// The lower left corner; setting it makes the bounds initialized.
        /// </summary>
        public Point2D Min
        {
            get { return min; }
            set
            {
                min = value;
                initialized = true;
            }
        }

        /// <summary>
        /// The upper right corner; setting it makes the bounds initialized.
        /// </summary>
        public Point2D Max
        {
            get { return max; }
            set
            {
                max = value;
                initialized = true;
            }
        }

        /// <summary>
        /// The 4 corners, counterclockwise from Min; none when empty.
        /// </summary>
        public Point2D[] Corners
        {
            get
            {
                return initialized
                    ? new Point2D[] { min, new Point2D(max.X, min.Y), max, new Point2D(min.X, max.Y) }
                    : new Point2D[0];
            }
        }

        public void CopyFrom(Bounds2D bounds)
        {
            min = bounds.min;
            max = bounds.max;
            initialized = bounds.initialized;
        }

        public void Move(double dx, double dy)
        {
            if (!initialized)
                return;
            min = new Point2D(min.X + dx, min.Y + dy);
            max = new Point2D(max.X + dx, max.Y + dy);
        }

        /// <summary>
        /// Whether the bounds share any point (borders included).
        /// </summary>
        public bool Overlaps(Bounds2D other)
        {
            bool interior, overlap;
            IsInside(other, out interior, out overlap);
            return overlap;
        }

        /// <summary>
        /// How the other bounds lie in these: interior when wholly inside (borders included),
        /// overlap when they share any point.
        /// </summary>
        public void IsInside(Bounds2D other, out bool interior, out bool overlap)
        {
            overlap = initialized && other.initialized && other.min.X <= max.X && other.max.X >= min.X &&
                other.min.Y <= max.Y && other.max.Y >= min.Y;
            interior = overlap && other.min.X >= min.X && other.max.X <= max.X && other.min.Y >= min.Y &&
                other.max.Y <= max.Y;
        }

        public Point2D Corner1
        {
            get { return min; }
        }

        public Point2D Corner2
        {
            get { return max; }
        }

        public Point2D Center
        {
            get { return new Point2D(0.5 * (min.X + max.X), 0.5 * (min.Y + max.Y)); }
        }

        public Vector2D Delta
        {
            get { return max - min; }
        }

        public void Reset()
        {
            min = Point2D.NaN;
            max = Point2D.NaN;
            initialized = false;
        }

        public void Update(double x, double y)
        {
            if (!initialized)
            {
                min = max = new Point2D(x, y);
                initialized = true;
                return;
            }
            if (x < min.X) min.X = x;
            if (x > max.X) max.X = x;
            if (y < min.Y) min.Y = y;
            if (y > max.Y) max.Y = y;
        }

        public void Update(Point2D p)
        {
            Update(p.X, p.Y);
        }

        /// <summary>
        /// Update with a point in homogeneous coordinates, divided by its weight (Z dropped).
        /// </summary>
        public void Update(Vector4D p)
        {
            Update(p.ToPoint2D());
        }

        public void Update(IEnumerable<Point2D> points)
        {
            foreach (Point2D p in points)
                Update(p.X, p.Y);
        }

        public void Update(Bounds2D bounds)
        {
            if (bounds.initialized)
            {
                Update(bounds.min);
                Update(bounds.max);
            }
        }

        public override string ToString()
        {
            return initialized ? min + " - " + max : "empty";
        }
    }
}
