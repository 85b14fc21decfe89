using System;

namespace QUAVIRA.Math.Geometry
{
    /// <summary>
    /// A point of a wide polyline: its normals, and the width where the segment from it starts and
    /// where it ends.
    /// </summary>
    [Serializable]
    public class Point2D2WN : Point2D2N
    {
        public Point2D2WN(Point2D position, double startWidth, double endWidth)
            : base(position)
        {
            StartWidth = startWidth;
            EndWidth = endWidth;
        }

        public double StartWidth { get; set; }

        public double EndWidth { get; set; }
    }
}
