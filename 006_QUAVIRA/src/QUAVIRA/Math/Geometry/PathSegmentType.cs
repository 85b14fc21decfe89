namespace QUAVIRA.Math.Geometry
{
    /// <summary>
    /// Kind of a segment of a <see cref="Path4D"/>.
    /// </summary>
    public enum PathSegmentType : byte
    {
        /// <summary>Start a subpath at one point.</summary>
        Move,
        /// <summary>A line to one point.</summary>
        Line,
        /// <summary>A rational quadratic B-spline: a point count n in Ints (the current point
        /// first), its n - 1 further points, and n + 3 knots in Doubles.</summary>
        BSpline,
        /// <summary>A rational cubic B-spline: a point count n in Ints, its n - 1 further points,
        /// and n + 4 knots in Doubles.</summary>
        NURBS,
        /// <summary>Close the subpath with a line to its start.</summary>
        Close
    }
}
