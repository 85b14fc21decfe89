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
    internal int ggu;

    /// <summary>
    /// The contour the edge belongs to.
    /// </summary>
    internal EdgeSpan ggv;

    internal Segment2D ggx;

    /// <summary>
    /// The far end of the edge, ordering edges that meet at the sweep's X.
    /// </summary>
    internal Point2D ggy;

    /// <summary>
    /// The point of the edge at the sweep's X, set by <see cref="clm"/>.
    /// </summary>
    internal Point2D ggz;

    /// <summary>
    /// The slope dy/dx; infinite for a vertical edge.
    /// </summary>
    internal double gha;

    /// <summary>
    /// The edge's node in the active edge tree while it is there.
    /// </summary>
    internal RedBlackTree<SweepEdge>.Node ghb;

    private HashSet<SweepEdge> checkedEdges;

    /// <summary>
    /// Marks the other edge as checked against this one.
    /// </summary>
    internal void clk(SweepEdge other)
    {
        if (checkedEdges == null)
            checkedEdges = new HashSet<SweepEdge>();
        checkedEdges.Add(other);
    }

    /// <summary>
    /// Whether the other edge has been checked against this one.
    /// </summary>
    internal bool cll(SweepEdge other)
    {
        return checkedEdges != null && checkedEdges.Contains(other);
    }

    /// <summary>
    /// Sets <see cref="ggz"/> to the edge's point at x (a vertical edge gives its lower end).
    /// </summary>
    internal void clm(double x)
    {
        if (double.IsInfinity(gha))
            ggz = new Point2D(x, System.Math.Min(ggx.Start.Y, ggx.End.Y));
        else
            ggz = new Point2D(x, ggx.Start.Y + gha * (x - ggx.Start.X));
    }

    /// <summary>
    /// Whether the edges share an end point, as neighbours in a contour do.
    /// </summary>
    internal bool cln(SweepEdge other)
    {
        return ggx.Start == other.ggx.Start || ggx.Start == other.ggx.End ||
            ggx.End == other.ggx.Start || ggx.End == other.ggx.End;
    }
}
