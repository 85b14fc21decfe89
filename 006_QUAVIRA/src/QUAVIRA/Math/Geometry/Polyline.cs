using System;
using System.Collections.Generic;

namespace QUAVIRA.Math.Geometry
{
    /// <summary>
    /// A list of points joined by straight lines, open or closed.
    /// </summary>
    [Serializable]
    public class Polyline<T> : List<T>
    {
        private bool closed;

        public Polyline()
        {
        }

        public Polyline(params T[] points)
            : base(points)
        {
        }

        public Polyline(bool closed)
        {
            this.closed = closed;
        }

        public Polyline(int capacity, bool closed)
            : base(capacity)
        {
            this.closed = closed;
        }

        public Polyline(bool closed, IEnumerable<T> points)
            : base(points)
        {
            this.closed = closed;
        }

        /// <summary>
        /// Whether the last point joins the first.
        /// </summary>
        public bool Closed
        {
            get { return closed; }
            set { closed = value; }
        }
    }
}
