using System;
using System.Collections.Generic;

namespace QUAVIRA.Math
{
    /// <summary>
    /// Axis aligned 3D bounding box, empty until the first point is added.
    /// </summary>
    [Serializable]
    public class Bounds3D
    {
        private Point3D min = Point3D.NaN;
        private Point3D max = Point3D.NaN;
        private bool initialized;

        public Bounds3D()
        {
        }

        /// <summary>
        /// Whether any point has been added.
        /// </summary>
        public bool Initialized
        {
            get { return initialized; }
        }

        public Point3D Min
        {
            get { return min; }
        }

        public Point3D Max
        {
            get { return max; }
        }

        public Point3D Corner1
        {
            get { return min; }
        }

        public Point3D Corner2
        {
            get { return max; }
        }

        public Point3D Center
        {
            get { return new Point3D(0.5 * (min.X + max.X), 0.5 * (min.Y + max.Y), 0.5 * (min.Z + max.Z)); }
        }

        public Vector3D Delta
        {
            get { return max - min; }
        }

        public void Reset()
        {
            min = Point3D.NaN;
            max = Point3D.NaN;
            initialized = false;
        }

        public void Update(double x, double y, double z)
        {
            if (!initialized)
            {
                min = max = new Point3D(x, y, z);
                initialized = true;
                return;
            }
            if (x < min.X) min.X = x;
            if (x > max.X) max.X = x;
            if (y < min.Y) min.Y = y;
            if (y > max.Y) max.Y = y;
            if (z < min.Z) min.Z = z;
            if (z > max.Z) max.Z = z;
        }

        public void Update(Point3D p)
        {
            Update(p.X, p.Y, p.Z);
        }

        /// <summary>
        /// Update with a point in homogeneous coordinates, divided by its weight.
        /// </summary>
        public void Update(Vector4D p)
        {
            Update(p.ToPoint3D());
        }

        public void Update(IEnumerable<Point3D> points)
        {
            foreach (Point3D p in points)
                Update(p.X, p.Y, p.Z);
        }

        public void Update(Bounds3D bounds)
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
