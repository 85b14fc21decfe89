namespace QUAVIRA.Math.Geometry;

/// <summary>
/// A contour in the intersection sweep of Polygon2D (SweepHelpers.SweepLine): its Y span at the
/// sweep's X, rebuilt from its active edges at each sweep point.
/// </summary>
internal class EdgeSpan
{
    /// <summary>
    /// The Y span of the contour at the sweep's X.
    /// </summary>
    internal IntervalD Span;

    /// <summary>
    /// How many of the contour's edges the span pass has met at this X.
    /// </summary>
    internal int EdgeCount;

    /// <summary>
    /// Starts the span pass at a new X.
    /// </summary>
    internal void StartPass()
    {
        EdgeCount = 0;
    }
}
