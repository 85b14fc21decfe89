using System;

namespace QUAVIRA.Math.Geometry
{
    /// <summary>
    /// A point of a polyline that tells whether it was added between vertices.
    /// </summary>
    [Serializable]
    public class Point2DE
    {
        public Point2DE(Point2D position)
        {
            Position = position;
        }

        public Point2D Position { get; set; }

        public bool IsInterpolatedPoint { get; set; }
    }
}
