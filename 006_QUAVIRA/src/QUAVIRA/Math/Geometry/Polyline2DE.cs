using System;

namespace QUAVIRA.Math.Geometry
{
    /// <summary>
    /// A 2D polyline of points that tell whether they were interpolated.
    /// </summary>
    [Serializable]
    public class Polyline2DE : Polyline<Point2DE>
    {
        public Polyline2DE(int capacity) : base(capacity, false) { }

        public Polyline2DE(int capacity, bool closed) : base(capacity, closed) { }
    }
}
