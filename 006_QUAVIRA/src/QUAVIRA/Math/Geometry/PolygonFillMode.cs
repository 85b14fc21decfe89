namespace QUAVIRA.Math.Geometry
{
    /// <summary>
    /// Rule that decides which points the clip polygons enclose.
    /// </summary>
    public enum PolygonFillMode
    {
        /// <summary>A point is inside when a ray from it crosses the outlines an odd number of times.</summary>
        EvenOdd,
        /// <summary>A point is inside when the outlines wind around it.</summary>
        NonZero
    }
}
