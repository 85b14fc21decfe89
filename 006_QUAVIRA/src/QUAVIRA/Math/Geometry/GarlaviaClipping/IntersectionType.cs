namespace QUAVIRA.Math.Geometry.GarlaviaClipping
{
    /// <summary>
    /// What happens where two edges of the Garlavia clippers cross.
    /// </summary>
    public enum IntersectionType
    {
        None,
        LeftIntersection,
        RightIntersection,
        LeftAndRightIntersection,
        LocalMinimum,
        LocalMaximum
    }
}
