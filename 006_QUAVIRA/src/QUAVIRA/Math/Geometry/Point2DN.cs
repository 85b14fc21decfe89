using System;

namespace QUAVIRA.Math.Geometry
{
    /// <summary>
    /// A point of a polyline with the normal of the line there.
    /// </summary>
    [Serializable]
    public class Point2DN
    {
        public Point2DN(Point2D position, Vector2D normal)
        {
            Position = position;
            Normal = normal;
        }

        public Point2D Position { get; set; }

        public Vector2D Normal { get; set; }
    }
}
