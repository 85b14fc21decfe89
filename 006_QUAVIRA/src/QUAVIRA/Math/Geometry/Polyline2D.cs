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
    }
}
