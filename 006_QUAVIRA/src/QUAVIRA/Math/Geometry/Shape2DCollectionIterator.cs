using System.Collections.Generic;

namespace QUAVIRA.Math.Geometry
{
    /// <summary>
    /// Iterates the segments of several shapes one shape after the other.
    /// </summary>
    public class Shape2DCollectionIterator : ISegment2DIterator
    {
        private readonly IList<IShape2D> shapes;
        private readonly bool reversed;
        private int shapeIndex = -1;
        private ISegment2DIterator current;

        private Shape2DCollectionIterator(IList<IShape2D> shapes, bool reversed)
        {
            this.shapes = shapes;
            this.reversed = reversed;
        }

        /// <summary>
        /// An iterator over the shapes in their order, or in reverse order when reversed is set.
        /// </summary>
        public static ISegment2DIterator Create<T>(IEnumerable<T> shapes, bool reversed) where T : IShape2D
        {
            List<IShape2D> list = new List<IShape2D>();
            foreach (T shape in shapes)
                list.Add(shape);
            return new Shape2DCollectionIterator(list, reversed);
        }

        public bool MoveNext()
        {
            while (current == null || !current.MoveNext())
            {
                if (++shapeIndex >= shapes.Count)
                {
                    current = null;
                    return false;
                }
                current = shapes[reversed ? shapes.Count - 1 - shapeIndex : shapeIndex].CreateIterator();
            }
            return true;
        }

        public SegmentType Current(Point2D[] points, int offset)
        {
            return current.Current(points, offset);
        }
    }
}
