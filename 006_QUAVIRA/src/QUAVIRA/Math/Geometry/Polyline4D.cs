/*
 * Each method builds a new Polyline4D or Polyline3D that carries over the Closed flag instead of
 * changing this one; only the constructor from Point3D points fills itself. Constructors without a
 * flag make an open polyline.
 */
using System;
using System.Collections.Generic;

namespace QUAVIRA.Math.Geometry
{
    /// <summary>
    /// Polyline of points in homogeneous coordinates.
    /// </summary>
    [Serializable]
    public class Polyline4D : Polyline<Vector4D>
    {
        public Polyline4D(bool closed) : base(closed) { }

        public Polyline4D(int capacity, bool closed) : base(capacity, closed) { }

        public Polyline4D(bool closed, IEnumerable<Vector4D> points) : base(closed, points) { }

        public Polyline4D() : this(false) { }

        public Polyline4D(int capacity) : this(capacity, false) { }

        /// <summary>
        /// This copies the points and the flag into a new list, so adding to or removing from
        /// either polyline leaves the other's list as it was.
        /// </summary>
        public Polyline4D(Polyline4D polyline) : this(polyline.Closed, polyline) { }

        public Polyline4D GetReverse()
        {
            Polyline4D result = new Polyline4D(Count, Closed);
            // This walks from the last index down, so point 0 ends up last and a closed ring comes
            // back running the opposite way.
            for (int i = Count - 1; i >= 0; i--)
                result.Add(this[i]);
            return result;
        }

        public Polyline4D GetTransformed(Matrix4D transform)
        {
            Polyline4D result = new Polyline4D(Count, Closed);
            foreach (Vector4D p in this)
                result.Add(transform.Transform(p));
            return result;
        }

        /// <summary>
        /// The points transformed and divided by their weights.
        /// </summary>
        public Polyline3D GetTransformed3D(Matrix4D transform)
        {
            return new Polyline3D(Closed, transform, this);
        }

        /// <summary>
        /// Points are compared pairwise by index, so a reversed or rotated copy of the same shape
        /// is unequal. Closed is not compared. A count mismatch returns false before any point is
        /// checked.
        /// </summary>
        public static bool AreApproxEqual(Polyline4D a, Polyline4D b, double precision)
        {
            if (a.Count != b.Count)
                return false;
            for (int i = 0; i < a.Count; i++)
            {
                if (!Vector4D.AreApproxEqual(a[i], b[i], precision))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// The points transformed to homogeneous coordinates.
        /// </summary>
        public Polyline4D(bool closed, Matrix4D transform, IList<Point3D> points)
            : this(points.Count, closed)
        {
            for (int i = 0; i < points.Count; i++)
                Add(transform.TransformTo4D(points[i]));
        }
    }
}
