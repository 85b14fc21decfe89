using System;

namespace QUAVIRA.Math.Geometry
{
    /// <summary>
    /// A point of a polyline with the normals of the line at its start (the segment that ends
    /// here) and at its end (the segment that starts here), so a bend or an arc keeps both.
    /// </summary>
    [Serializable]
    public class Point2D2N
    {
        public Point2D2N(Point2D position)
        {
            Position = position;
        }

        public Point2D Position { get; set; }

        public Vector2D StartNormal { get; set; }

        public Vector2D EndNormal { get; set; }

        /// <summary>
        /// Whether the point was added between vertices, such as on a flattened arc.
        /// </summary>
        public bool IsInterpolatedPoint { get; set; }
    }
}
