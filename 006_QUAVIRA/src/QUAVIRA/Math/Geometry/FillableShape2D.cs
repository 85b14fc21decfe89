/*
 * Pairs a 2D shape with a fill flag; segments, iteration and bounds are all passed straight to the
 * wrapped shape, so the wrapper never changes the geometry.
 */
using System;

namespace QUAVIRA.Math.Geometry
{
    /// <summary>
    /// A 2D shape with whether it is filled or only outlined.
    /// </summary>
    [Serializable]
    public class FillableShape2D : IShape2D
    {
        /// <summary>
        /// Both values are fixed here, since the properties are get-only.
        /// </summary>
        public FillableShape2D(IShape2D shape, bool filled)
        {
            Shape = shape;
            Filled = filled;
        }

        public IShape2D Shape { get; }

        public bool Filled { get; }

        public bool HasSegments
        {
            get { return Shape.HasSegments; }
        }

        public ISegment2DIterator CreateIterator()
        {
            return Shape.CreateIterator();
        }

        public void AddToBounds(Bounds2D bounds)
        {
            Shape.AddToBounds(bounds);
        }
    }
}
