namespace QUAVIRA.Math.Geometry;

/// <summary>
/// The state of a <see cref="Segment"/> of the boolean operations.
/// </summary>
public enum SegmentState
{
    None,
    /// <summary>
    /// The segment and one running back over it are dropped from their polygons.
    /// </summary>
    Removed
}
