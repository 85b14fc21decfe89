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
