namespace QUAVIRA.Math.Geometry
{
    /// <summary>
    /// Rule that decides which points a self-overlapping shape fills.
    /// </summary>
    public enum FillMode
    {
        /// <summary>Even-odd: a point is filled when a ray from it crosses the outline an odd number of times.</summary>
        Alternate,
        /// <summary>Non-zero: a point is filled when the outline winds around it.</summary>
        Winding
    }
}
