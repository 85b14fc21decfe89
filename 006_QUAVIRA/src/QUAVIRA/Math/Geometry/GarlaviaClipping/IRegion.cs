namespace QUAVIRA.Math.Geometry.GarlaviaClipping
{
    /// <summary>
    /// The region a sweep starts in: inside or outside.
    /// </summary>
    internal interface IRegion
    {
        /// <summary>
        /// How many boundaries enclose the start of the sweep.
        /// </summary>
        int InitialInsideCount { get; }
    }
}
