using System;

namespace QUAVIRA.Math.Geometry;

/// <summary>
/// A directed edge of a polygon of the boolean operations (<see cref="Polygon2D.BooleanOperations"/>):
/// it runs from one shared point to another, and tracing marks it processed or removed.
/// </summary>
[Serializable]
public class Segment
{
    private Polygon2D.BooleanOperations.Polygon polygon;
    private Polygon2D.BooleanOperations.Point start;
    private Polygon2D.BooleanOperations.Point end;
    private bool processed;
    private SegmentState state;
    private Segment opposite;

    public Segment(Polygon2D.BooleanOperations.Polygon polygon,
        Polygon2D.BooleanOperations.Point start, Polygon2D.BooleanOperations.Point end)
    {
        this.polygon = polygon;
        this.start = start;
        this.end = end;
    }

    public Polygon2D.BooleanOperations.Polygon Polygon
    {
        get { return polygon; }
    }

    public Polygon2D.BooleanOperations.Region Region
    {
        get { return polygon.Region; }
    }

    public Polygon2D.BooleanOperations.Point Start
    {
        get { return start; }
        set { start = value; }
    }

    public Polygon2D.BooleanOperations.Point End
    {
        get { return end; }
        set { end = value; }
    }

    public bool Processed
    {
        get { return processed; }
        set { processed = value; }
    }

    public SegmentState State
    {
        get { return state; }
        set { state = value; }
    }

    public Vector2D Direction
    {
        get { return end.Position - start.Position; }
    }

    /// <summary>
    /// The angle of the direction, in (-PI, PI].
    /// </summary>
    public double Angle
    {
        get { return Direction.GetAngle(); }
    }

    /// <summary>
    /// The segment running the other way, from End to Start, in the polygon given. The same
    /// one is handed out while the polygon stays the same.
    /// </summary>
    public Segment GetOpposite(Polygon2D.BooleanOperations.Polygon polygon)
    {
        if (opposite == null || opposite.polygon != polygon)
            opposite = new Segment(polygon, end, start);
        return opposite;
    }

    /// <summary>
    /// Whether the two segments share an end point.
    /// </summary>
    public bool ConnectedToSegment(Segment segment)
    {
        return start == segment.start || start == segment.end ||
            end == segment.start || end == segment.end;
    }

    /// <summary>
    /// Adds a copy of this segment, between the same points, to the polygon given.
    /// </summary>
    public void AddSegments(Polygon2D.BooleanOperations.Polygon polygon)
    {
        polygon.Add(new Segment(polygon, start, end));
    }
}
