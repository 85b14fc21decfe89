namespace QUAVIRA.Math.Geometry
{
    /// <summary>
    /// Kind of a segment handed out by a shape's segment iterator, with the number of points it
    /// fills: MoveTo and LineTo 1, QuadBezierTo 2, CubicBezierTo 3, Close none.
    /// </summary>
    public enum SegmentType
    {
        MoveTo,
        LineTo,
        QuadBezierTo,
        CubicBezierTo,
        Close
    }
}
