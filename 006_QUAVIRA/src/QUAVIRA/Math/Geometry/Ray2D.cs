using System;

namespace QUAVIRA.Math.Geometry
{
    /// <summary>
    /// A half line: it starts at its origin and runs along its direction.
    /// </summary>
    [Serializable]
    public class Ray2D
    {
        public Ray2D(Point2D origin, Vector2D direction)
        {
            Origin = origin;
            Direction = direction;
        }

        public Point2D Origin { get; set; }

        public Vector2D Direction { get; set; }
    }
}
