namespace QUAVIRA.Math
{
    /// <summary>
    /// A mapping of 2D points.
    /// </summary>
    public interface IPoint2DTransform
    {
        Point2D Transform(Point2D p);
    }
}
