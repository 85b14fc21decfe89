using System;

namespace QUAVIRA.Math.Geometry
{
    /// <summary>
    /// A line through a point along a direction. As a shape it is the segment from the point to
    /// the point plus the direction.
    /// </summary>
    [Serializable]
    public class Line2D : IShape2D
    {
        public Line2D(Point2D origin, Vector2D direction)
        {
            Origin = origin;
            Direction = direction;
        }

        public Line2D(double x, double y, double dx, double dy)
            : this(new Point2D(x, y), new Vector2D(dx, dy))
        {
        }

        public Point2D Origin { get; set; }

        public Vector2D Direction { get; set; }

        public bool HasSegments
        {
            get { return true; }
        }

        public ISegment2DIterator CreateIterator()
        {
            GeneralShape2D shape = new GeneralShape2D(2, 2);
            shape.MoveTo(Origin);
            shape.LineTo(Origin + Direction);
            return shape.CreateIterator();
        }

        public void AddToBounds(Bounds2D bounds)
        {
            bounds.Update(Origin);
            bounds.Update(Origin + Direction);
        }
    }
}
