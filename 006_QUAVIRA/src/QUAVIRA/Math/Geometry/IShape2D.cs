namespace QUAVIRA.Math.Geometry
{
    /// <summary>
    /// A 2D shape made of segments.
    /// </summary>
    public interface IShape2D
    {
        ISegment2DIterator CreateIterator();

        /// <summary>
        /// Extend the bounds with this shape.
        /// </summary>
        void AddToBounds(Bounds2D bounds);

        /// <summary>
        /// Whether iterating the shape gives any segment.
        /// </summary>
        bool HasSegments { get; }
    }
}
