/*
 * A polygon as a plain list of integer points: it adds only an empty constructor and one that
 * copies a sequence of points.
 */
using System;
using System.Collections.Generic;

namespace QUAVIRA.Math.Exact.Geometry
{
    /// <summary>
    /// Polygon with integer coordinates.
    /// </summary>
    [Serializable]
    public class Polygon2I : List<Point2I>
    {
        public Polygon2I()
        {
        }

        public Polygon2I(IEnumerable<Point2I> points)
            : base(points)
        {
        }
    }
}
