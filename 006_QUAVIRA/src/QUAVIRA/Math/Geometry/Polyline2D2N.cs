using System;

namespace QUAVIRA.Math.Geometry
{
    /// <summary>
    /// A 2D polyline of points with the normals at both ends of their segments.
    /// </summary>
    [Serializable]
    public class Polyline2D2N : Polyline<Point2D2N>
    {
        public Polyline2D2N(int capacity) : base(capacity, false) { }

        public Polyline2D2N(int capacity, bool closed) : base(capacity, closed) { }
    }
}
