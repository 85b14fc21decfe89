namespace QUAVIRA.Math.Geometry
{
    /// <summary>
    /// Walks the segments of a 2D shape: call MoveNext, then Current to read the segment.
    /// </summary>
    public interface ISegment2DIterator
    {
        /// <summary>
        /// Advance to the next segment; false when there is none.
        /// </summary>
        bool MoveNext();

        /// <summary>
        /// Write the current segment's points into points from offset on and return its type.
        /// </summary>
        SegmentType Current(Point2D[] points, int offset);
    }
}
