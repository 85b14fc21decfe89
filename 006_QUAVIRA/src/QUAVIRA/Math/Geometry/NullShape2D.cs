namespace QUAVIRA.Math.Geometry
{
    /// <summary>
    /// The shape without segments, for what draws nothing (such as a blank character).
    /// </summary>
    public sealed class NullShape2D : IShape2D
    {
        public static readonly NullShape2D Instance = new NullShape2D();

        private NullShape2D()
        {
        }

        public bool HasSegments
        {
            get { return false; }
        }

        public ISegment2DIterator CreateIterator()
        {
            return new GeneralShape2D(0, 0).CreateIterator();
        }

        public void AddToBounds(Bounds2D bounds)
        {
        }
    }
}
