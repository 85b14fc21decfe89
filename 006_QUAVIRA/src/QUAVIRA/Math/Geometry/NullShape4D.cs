namespace QUAVIRA.Math.Geometry
{
    /// <summary>
    /// The shape with nothing in it, for what clipping left nothing of.
    /// </summary>
    public static class NullShape4D
    {
        public static readonly IShape4D Instance = new PolylineShape4D(new Polyline4D[0], false);
    }
}
