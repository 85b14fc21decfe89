using System;

namespace QUAVIRA.Math.Geometry
{
    /// <summary>
    /// A circle: its center and radius.
    /// </summary>
    [Serializable]
    public class Circle2D
    {
        public Circle2D(Point2D center, double radius)
        {
            Center = center;
            Radius = radius;
        }

        public Point2D Center { get; set; }

        public double Radius { get; set; }
    }
}
