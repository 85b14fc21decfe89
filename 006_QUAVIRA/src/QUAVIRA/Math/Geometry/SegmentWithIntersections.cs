using System;

namespace QUAVIRA.Math.Geometry;

/// <summary>
/// The segment of a reversed region (<see cref="Polygon2D.BooleanOperations"/>), built walking the
/// source polygon backwards.
/// </summary>
[Serializable]
public class SegmentWithIntersections : Segment
{
    public SegmentWithIntersections(Polygon2D.BooleanOperations.Polygon polygon,
        Polygon2D.BooleanOperations.Point start, Polygon2D.BooleanOperations.Point end)
        : base(polygon, start, end)
    {
    }
}
