using System;
using System.Collections.Generic;

namespace QUAVIRA.Math.Geometry
{
    /// <summary>
    /// Clips points, segments, polylines and polygons to an axis aligned rectangle (by the
    /// <see cref="BlinnClipper3D"/> of the rectangle's box).
    /// </summary>
    public class BlinnClipper2D
    {
        private readonly Rectangle2D rectangle;
        private readonly BlinnClipper3D clipper;

        public BlinnClipper2D(Rectangle2D rectangle)
        {
            this.rectangle = rectangle;
            clipper = new BlinnClipper3D(
                System.Math.Min(rectangle.X1, rectangle.X2), System.Math.Max(rectangle.X1, rectangle.X2),
                System.Math.Min(rectangle.Y1, rectangle.Y2), System.Math.Max(rectangle.Y1, rectangle.Y2), 0, 0, false, false);
        }

        public bool IsInside(Point2D point)
        {
            return rectangle.IsInside(point);
        }

        /// <summary>
        /// The part of the segment inside the rectangle, or null when none is.
        /// </summary>
        public Segment2D? Clip(Segment2D segment)
        {
            IList<Segment3D> clipped = clipper.Clip(new Segment3D(segment.Start, segment.End));
            if (clipped.Count == 0)
                return null;
            return new Segment2D((Point2D)clipped[0].Start, (Point2D)clipped[0].End);
        }

        /// <summary>
        /// The parts of the polyline inside the rectangle; a closed polyline is clipped as a
        /// filled polygon when filled is set. clipped tells whether anything was cut off.
        /// </summary>
        public IList<Polyline2D> Clip(Polyline2D polyline, bool filled, out bool clipped)
        {
            IList<Polyline3D> result3D = clipper.Clip(new Polyline3D(polyline), filled, out clipped);
            List<Polyline2D> result = new List<Polyline2D>(result3D.Count);
            foreach (Polyline3D piece in result3D)
            {
                Polyline2D piece2D = new Polyline2D(piece.Count, piece.Closed);
                foreach (Point3D p in piece)
                    piece2D.Add((Point2D)p);
                result.Add(piece2D);
            }
            return result;
        }

        /// <summary>
        /// The parts of the polyline inside the rectangle, a closed one clipped as a filled
        /// polygon.
        /// </summary>
        public IList<Polyline2D> Clip(Polyline2D polyline, out bool clipped)
        {
            return Clip(polyline, polyline.Closed, out clipped);
        }

        /// <summary>
        /// Clips polygons to the unit square [0, 1] x [0, 1] (Sutherland and Hodgman): the points
        /// of the clipped polygon go to the output callback one by one.
        /// </summary>
        public class PolygonClipper
        {
            private readonly Action<Point2D> output;
            private List<Point2D> input = new List<Point2D>();
            private List<Point2D> work = new List<Point2D>();

            public PolygonClipper(Action<Point2D> output)
            {
                this.output = output;
            }

            /// <summary>
            /// Whether every point of the last polygon lay inside the square.
            /// </summary>
            public bool AllPointsInside { get; private set; }

            public void Clip(IList<Point2D> polygon)
            {
                input.Clear();
                input.AddRange(polygon);
                AllPointsInside = true;
                foreach (Point2D p in polygon)
                {
                    if (p.X < 0 || p.X > 1 || p.Y < 0 || p.Y > 1)
                        AllPointsInside = false;
                }
                if (!AllPointsInside)
                {
                    // One pass for each side of the square: x >= 0, x <= 1, y >= 0, y <= 1.
                    for (int side = 0; side < 4 && input.Count > 0; side++)
                    {
                        work.Clear();
                        Point2D previous = input[input.Count - 1];
                        double previousDistance = Distance(previous, side);
                        foreach (Point2D current in input)
                        {
                            double distance = Distance(current, side);
                            if ((distance >= 0) != (previousDistance >= 0))
                                work.Add(Point2D.GetWeighted(current, previous, previousDistance / (previousDistance - distance)));
                            if (distance >= 0)
                                work.Add(current);
                            previous = current;
                            previousDistance = distance;
                        }
                        List<Point2D> swap = input;
                        input = work;
                        work = swap;
                    }
                }
                foreach (Point2D p in input)
                    output(p);
            }

            /// <summary>
            /// How far the point lies inside the side's half plane (negative outside).
            /// </summary>
            private static double Distance(Point2D p, int side)
            {
                switch (side)
                {
                    case 0: return p.X;
                    case 1: return 1 - p.X;
                    case 2: return p.Y;
                    default: return 1 - p.Y;
                }
            }
        }
    }
}
