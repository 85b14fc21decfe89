using System;

namespace QUAVIRA.Math.Geometry
{
    /// <summary>
    /// A 2D polyline of points with normals and start and end widths.
    /// </summary>
    [Serializable]
    public class Polyline2D2WN : Polyline<Point2D2WN>
    {
        public Polyline2D2WN(int capacity) : base(capacity, false) { }

        public Polyline2D2WN(int capacity, bool closed) : base(capacity, closed) { }
    }
}
