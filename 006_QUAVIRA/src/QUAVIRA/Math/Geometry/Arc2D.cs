using System;

namespace QUAVIRA.Math.Geometry
{
    /// <summary>
    /// A circular arc: its center, radius, and the angles in radians where it starts and ends,
    /// running counterclockwise.
    /// </summary>
    [Serializable]
    public class Arc2D
    {
        public Arc2D(Point2D center, double radius, double startAngle, double endAngle)
        {
            Center = center;
            Radius = radius;
            StartAngle = startAngle;
            EndAngle = endAngle;
        }

        public Point2D Center { get; set; }

        public double Radius { get; set; }

        public double StartAngle { get; set; }

        public double EndAngle { get; set; }
    }
}
