/*
 * Grows an axis-aligned box one point at a time and derives corners, centre, size, volume and
 * transformed or widened boxes from it. Each Update overload ends in the three-number Update. The
 * box is empty until the first point arrives, and every query checks that state. Transformed
 * bounds are built from all eight transformed corners.
 */
using System;
using System.Collections.Generic;

namespace QUAVIRA.Math
{
    /// <summary>
    /// Axis aligned 3D bounding box, empty until the first point is added.
    /// </summary>
    [Serializable]
    public class Bounds3D : IBounds3D
    {
        /// <summary>
        /// NaN until the first point arrives, so an empty box's Center and Delta come out NaN.
        /// </summary>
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
                // The first point sets both corners; later points only push a side outward.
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

        public void CollectCorners(IList<Point3D> points)
        {
            CollectCorners(points.Add);
        }

        public void CollectCorners(List<Point3D> points)
        {
            CollectCorners(points.Add);
        }

        /// <summary>
        /// Each corner is transformed before it is added, so the list holds transformed points.
        /// </summary>
        public void CollectCorners(Matrix4D transform, IList<Point3D> points)
        {
            CollectCorners(p => points.Add(transform.Transform(p)));
        }

        public void CollectCorners(Matrix4D transform, Action<Point3D> addPoint)
        {
            CollectCorners(p => addPoint(transform.Transform(p)));
        }

        /// <summary>
        /// The 8 corners of the box; none when it is empty.
        /// </summary>
        public void CollectCorners(Action<Point3D> addPoint)
        {
            if (!initialized)
                return;
            // Bit 0 of i picks the X side, bit 1 the Y side and bit 2 the Z side; for example, i =
            // 5 gives (max.X, min.Y, max.Z), i = 0 gives Min and i = 7 gives Max.
            for (int i = 0; i < 8; i++)
                addPoint(new Point3D((i & 1) == 0 ? min.X : max.X, (i & 2) == 0 ? min.Y : max.Y, (i & 4) == 0 ? min.Z : max.Z));
        }

        public IList<Point3D> GetCorners()
        {
            List<Point3D> corners = new List<Point3D>(8);
            CollectCorners(corners.Add);
            return corners;
        }

        /// <summary>
        /// The box is widened by delta on every side. Both points go through Update, so a negative
        /// delta greater than half a side still gives a valid box between them.
        /// </summary>
        public IBounds3D GetExpandedBounds(double delta)
        {
            if (!initialized)
                return EmptyBounds3D.Instance;
            Bounds3D result = new Bounds3D();
            result.Update(min - new Vector3D(delta, delta, delta));
            result.Update(max + new Vector3D(delta, delta, delta));
            return result;
        }

        /// <summary>
        /// The length of the diagonal (0 when empty).
        /// </summary>
        public double GetLength()
        {
            return initialized ? Delta.GetLength() : 0;
        }

        /// <summary>
        /// The axis aligned box around the transformed corners.
        /// </summary>
        public IBounds3D GetTransformedBounds(Matrix4D transform)
        {
            // All eight corners are used because a rotation can carry corners other than Min and
            // Max to the outside. An empty box gives an empty result.
            Bounds3D result = new Bounds3D();
            CollectCorners(transform, result.Update);
            return result;
        }

        public double GetVolume()
        {
            // Zero for an empty box; a flat box also gives zero.
            return initialized ? Delta.X * Delta.Y * Delta.Z : 0;
        }

        public bool IsInside(Point3D point, double precision)
        {
            // Each side is moved outward by precision; the result is always false for an empty
            // box.
            return initialized && point.X >= min.X - precision && point.X <= max.X + precision &&
                point.Y >= min.Y - precision && point.Y <= max.Y + precision &&
                point.Z >= min.Z - precision && point.Z <= max.Z + precision;
        }

        /// <summary>
        /// Returns Min.
        /// </summary>
        public Point3D UnspecifiedCornerPosition
        {
            get { return min; }
        }

        public override string ToString()
        {
            return initialized ? min + " - " + max : "empty";
        }
    }
}
