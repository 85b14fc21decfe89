/*
 * A Point2D polyline whose constructors all pass on to the Polyline base, giving an open polyline
 * whenever no closed flag is passed. The two conversions lift each point out of the plane z = 0
 * through the transform, in order, into a new Polyline3D or Polyline4D that keeps the closed flag,
 * and they leave this polyline unchanged.
 */
using System;
using System.Collections.Generic;

namespace QUAVIRA.Math.Geometry
{
    /// <summary>
    /// 2D polyline.
    /// </summary>
    [Serializable]
    public class Polyline2D : Polyline<Point2D>
    {
        public Polyline2D(bool closed) : base(closed) { }

        public Polyline2D(int capacity, bool closed) : base(capacity, closed) { }

        public Polyline2D(bool closed, IEnumerable<Point2D> points) : base(closed, points) { }

        public Polyline2D() : this(false) { }

        public Polyline2D(int capacity) : this(capacity, false) { }

        public Polyline2D(params Point2D[] points) : this(false, points) { }

        public Polyline2D(IEnumerable<Point2D> points) : this(false, points) { }

        /// <summary>
        /// The polyline in the plane z = 0 transformed.
        /// </summary>
        public Polyline3D ToPolyline3D(Matrix4D transform)
        {
            // Sizing to Count and copying Closed lets the result match this polyline point for
            // point, with no regrowth while filling.
            Polyline3D result = new Polyline3D(Count, Closed);
            foreach (Point2D p in this)
                result.Add(transform.TransformTo3D(p));
            return result;
        }

        /// <summary>
        /// The polyline in the plane z = 0 transformed to homogeneous coordinates.
        /// </summary>
        public Polyline4D ToPolyline4D(Matrix4D transform)
        {
            Polyline4D result = new Polyline4D(Count, Closed);
            foreach (Point2D p in this)
                result.Add(transform.TransformTo4D(p));
            return result;
        }
    }
}
