/*
 * Holds a polygon as a list of exact LongRational points and converts it to a double-precision
 * Polygon2D whose vertices keep the same order.
 */
using System;
using System.Collections.Generic;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Math.Exact.Geometry
{
    /// <summary>
    /// Polygon with exact <see cref="LongRational"/> coordinates.
    /// </summary>
    [Serializable]
    public class Polygon2LR : List<Point2LR>
    {
        public Polygon2D ToPolygon2D()
        {
            Polygon2D result = new Polygon2D(Count);
            // Each vertex is divided out to doubles by its own ToPoint2D, so the result is no
            // longer exact.
            foreach (Point2LR p in this)
                result.Add(p.ToPoint2D());
            return result;
        }
    }
}
