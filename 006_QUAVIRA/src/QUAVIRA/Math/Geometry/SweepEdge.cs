using System.Collections.Generic;
using QUAVIRA.Collections.Generic;

namespace QUAVIRA.Math.Geometry;

/// <summary>
/// An edge of a contour in the intersection sweep of Polygon2D (SweepHelpers.SweepLine), kept in
/// the sweep's tree of active edges, ordered by its Y at the sweep's X.
/// </summary>
internal class SweepEdge
{
    /// <summary>
    /// Orders edges that meet at the same Y and end at the same Y.
    /// </summary>
    internal int Order;

    /// <summary>
    /// The contour the edge belongs to.
    /// </summary>
    internal EdgeSpan Contour;

    internal Segment2D Segment;

    /// <summary>
    /// The far end of the edge, ordering edges that meet at the sweep's X.
    /// </summary>
    internal Point2D FarEnd;

    /// <summary>
    /// The point of the edge at the sweep's X, set by <see cref="EvaluateAt"/>.
    /// </summary>
    internal Point2D PointAtSweep;

    /// <summary>
    /// The slope dy/dx; infinite for a vertical edge.
    /// </summary>
    internal double Slope;

    /// <summary>
    /// The edge's node in the active edge tree while it is there.
    /// </summary>
    internal RedBlackTree<SweepEdge>.Node TreeNode;

    private HashSet<SweepEdge> checkedEdges;

    /// <summary>
    /// Marks the other edge as checked against this one.
    /// </summary>
    internal void MarkChecked(SweepEdge other)
    {
        if (checkedEdges == null)
            checkedEdges = new HashSet<SweepEdge>();
        checkedEdges.Add(other);
    }

    /// <summary>
    /// Whether the other edge has been checked against this one.
    /// </summary>
    internal bool IsChecked(SweepEdge other)
    {
        return checkedEdges != null && checkedEdges.Contains(other);
    }

    /// <summary>
    /// Sets <see cref="PointAtSweep"/> to the edge's point at x (a vertical edge gives its lower end).
    /// </summary>
    internal void EvaluateAt(double x)
    {
        if (double.IsInfinity(Slope))
            PointAtSweep = new Point2D(x, System.Math.Min(Segment.Start.Y, Segment.End.Y));
        else
            PointAtSweep = new Point2D(x, Segment.Start.Y + Slope * (x - Segment.Start.X));
    }

    /// <summary>
    /// Whether the edges share an end point, as neighbours in a contour do.
    /// </summary>
    internal bool SharesEndPoint(SweepEdge other)
    {
        return Segment.Start == other.Segment.Start || Segment.Start == other.Segment.End ||
            Segment.End == other.Segment.Start || Segment.End == other.Segment.End;
    }
}
