namespace QUAVIRA.Math.Geometry
{
    /// <summary>
    /// Walks the segments of a shape in homogeneous coordinates: call MoveNext, then Current to
    /// read the segment.
    /// </summary>
    public interface ISegment4DIterator
    {
        /// <summary>
        /// Advance to the next segment; false when there is none.
        /// </summary>
        bool MoveNext();

        /// <summary>
        /// Write the current segment's points into points from offset on and return its type.
        /// </summary>
        SegmentType Current(Vector4D[] points, int offset);
    }
}
