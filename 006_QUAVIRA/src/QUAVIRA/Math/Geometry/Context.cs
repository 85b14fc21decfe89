using System.Collections.Generic;

namespace QUAVIRA.Math.Geometry;

/// <summary>
/// The points of the boolean operations (<see cref="Polygon2D.BooleanOperations"/>), one per
/// position, so that segments meeting at a position share its point.
/// </summary>
public class Context
{
    private readonly Dictionary<Point2D, Polygon2D.BooleanOperations.Point> points =
        new Dictionary<Point2D, Polygon2D.BooleanOperations.Point>();

    /// <summary>
    /// The point at the position, made on first use.
    /// </summary>
    public Polygon2D.BooleanOperations.Point AddPoint(Point2D position)
    {
        Polygon2D.BooleanOperations.Point point;
        if (!points.TryGetValue(position, out point))
        {
            point = new Polygon2D.BooleanOperations.Point(position);
            points.Add(position, point);
        }
        return point;
    }

    public void RemovePoint(Point2D position)
    {
        points.Remove(position);
    }
}
