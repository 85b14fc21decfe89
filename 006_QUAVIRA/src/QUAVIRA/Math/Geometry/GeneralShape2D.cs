using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace QUAVIRA.Math.Geometry
{
    /// <summary>
    /// A 2D path: subpaths of straight lines and quadratic and cubic Bezier curves, each started
    /// by a move and optionally closed, with the rule that decides what it fills.
    /// </summary>
    [Serializable]
    public class GeneralShape2D : IShape2D
    {
        private readonly List<SegmentType> segmentTypes;
        private readonly List<Point2D> points;
        private FillMode fillMode = FillMode.Alternate;
        private bool fixated;

        public GeneralShape2D()
            : this(8, 8)
        {
        }

        /// <summary>
        /// An empty shape with room for the given numbers of segments and points.
        /// </summary>
        public GeneralShape2D(int segmentCapacity, int pointCapacity)
        {
            segmentTypes = new List<SegmentType>(segmentCapacity);
            points = new List<Point2D>(pointCapacity);
        }

        /// <summary>
        /// A copy of the segments of the shape, fixated when fixate is set.
        /// </summary>
        public GeneralShape2D(IShape2D shape, bool fixate)
            : this(shape, Matrix3D.Identity, fixate)
        {
        }

        /// <summary>
        /// A copy of the segments of the shape with its points transformed, fixated when fixate
        /// is set.
        /// </summary>
        public GeneralShape2D(IShape2D shape, Matrix3D transform, bool fixate)
            : this()
        {
            Append(shape, false, transform);
            if (shape is GeneralShape2D general)
                fillMode = general.fillMode;
            if (fixate)
                Fixate();
        }

        public FillMode FillMode
        {
            get { return fillMode; }
            set { fillMode = value; }
        }

        public bool HasSegments
        {
            get { return segmentTypes.Count > 0; }
        }

        /// <summary>
        /// The shape of a GDI+ path: its subpaths of lines and cubic Beziers, and its fill mode.
        /// </summary>
        public static explicit operator GeneralShape2D(GraphicsPath path)
        {
            return Create(path, Matrix2D.Identity);
        }

        /// <summary>
        /// The shape of a GDI+ path with its points transformed.
        /// </summary>
        public static GeneralShape2D Create(GraphicsPath path, Matrix2D transform)
        {
            GeneralShape2D shape = new GeneralShape2D();
            shape.fillMode = path.FillMode == System.Drawing.Drawing2D.FillMode.Winding ? FillMode.Winding : FillMode.Alternate;
            if (path.PointCount == 0)
                return shape;
            PointF[] pathPoints = path.PathPoints;
            byte[] types = path.PathTypes;
            for (int i = 0; i < pathPoints.Length; i++)
            {
                Point2D p = transform.Transform(new Point2D(pathPoints[i].X, pathPoints[i].Y));
                PathPointType type = (PathPointType)types[i];
                switch (type & PathPointType.PathTypeMask)
                {
                    case PathPointType.Start:
                        shape.MoveTo(p);
                        break;
                    case PathPointType.Bezier3:
                        // A Bezier's three points come in a row; the close flag sits on the last.
                        Point2D p2 = transform.Transform(new Point2D(pathPoints[i + 1].X, pathPoints[i + 1].Y));
                        Point2D p3 = transform.Transform(new Point2D(pathPoints[i + 2].X, pathPoints[i + 2].Y));
                        shape.CubicTo(p, p2, p3);
                        i += 2;
                        type = (PathPointType)types[i];
                        break;
                    default:
                        shape.LineTo(p);
                        break;
                }
                if ((type & PathPointType.CloseSubpath) != 0)
                    shape.Close();
            }
            return shape;
        }

        public void MoveTo(Point2D p)
        {
            Add(SegmentType.MoveTo, p);
        }

        public void MoveTo(double x, double y)
        {
            MoveTo(new Point2D(x, y));
        }

        public void LineTo(Point2D p)
        {
            Add(SegmentType.LineTo, p);
        }

        public void LineTo(double x, double y)
        {
            LineTo(new Point2D(x, y));
        }

        /// <summary>
        /// A quadratic Bezier from the current point with control point p1, ending at p2.
        /// </summary>
        public void QuadTo(Point2D p1, Point2D p2)
        {
            Add(SegmentType.QuadBezierTo, p1, p2);
        }

        /// <summary>
        /// A cubic Bezier from the current point with control points p1 and p2, ending at p3.
        /// </summary>
        public void CubicTo(Point2D p1, Point2D p2, Point2D p3)
        {
            Add(SegmentType.CubicBezierTo, p1, p2, p3);
        }

        /// <summary>
        /// Close the current subpath with a line back to its start.
        /// </summary>
        public void Close()
        {
            CheckNotFixated();
            segmentTypes.Add(SegmentType.Close);
        }

        /// <summary>
        /// A circular arc as cubic Beziers of at most a quarter turn each, counterclockwise for a
        /// positive sweep (radians). It starts with a line from the current point, or with a move
        /// when the subpath is new.
        /// </summary>
        public void ArcTo(Point2D center, double radius, double startAngle, double sweep, bool newSubpath)
        {
            Point2D start = center + radius * Vector2D.FromAngle(startAngle);
            if (newSubpath)
                MoveTo(start);
            else
                LineTo(start);
            int count = System.Math.Max(1, (int)System.Math.Ceiling(System.Math.Abs(sweep) / (0.5 * System.Math.PI) - 1e-9));
            double step = sweep / count;
            double k = 4.0 / 3.0 * System.Math.Tan(step / 4) * radius;
            for (int i = 0; i < count; i++)
            {
                double a0 = startAngle + i * step;
                double a1 = a0 + step;
                Vector2D d0 = Vector2D.FromAngle(a0);
                Vector2D d1 = Vector2D.FromAngle(a1);
                CubicTo(
                    center + radius * d0 + k * new Vector2D(-d0.Y, d0.X),
                    center + radius * d1 - k * new Vector2D(-d1.Y, d1.X),
                    center + radius * d1);
            }
        }

        /// <summary>
        /// A closed counterclockwise circle of four cubic Beziers.
        /// </summary>
        public void AddCircleApproximation(Point2D center, double radius)
        {
            ArcTo(center, radius, 0, 2 * System.Math.PI, true);
            Close();
        }

        /// <summary>
        /// A dot: a subpath of one point.
        /// </summary>
        public void AddPoint(Point2D p)
        {
            MoveTo(p);
            LineTo(p);
        }

        /// <summary>
        /// A closed axis aligned square around center, halfSize from it on every side.
        /// </summary>
        public void AddSquare(Point2D center, double halfSize)
        {
            MoveTo(center.X - halfSize, center.Y - halfSize);
            LineTo(center.X + halfSize, center.Y - halfSize);
            LineTo(center.X + halfSize, center.Y + halfSize);
            LineTo(center.X - halfSize, center.Y + halfSize);
            Close();
        }

        /// <summary>
        /// Add the segments of the shape with its points transformed. When connect is set, its
        /// first move becomes a line from the current end of this shape.
        /// </summary>
        public void Append(IShape2D shape, bool connect, Matrix3D transform)
        {
            ISegment2DIterator iterator = shape.CreateIterator();
            Point2D[] buffer = new Point2D[3];
            bool first = true;
            while (iterator.MoveNext())
            {
                SegmentType type = iterator.Current(buffer, 0);
                int count = GetPointCount(type);
                for (int i = 0; i < count; i++)
                    buffer[i] = transform.Transform(buffer[i]);
                if (first && type == SegmentType.MoveTo && connect && segmentTypes.Count > 0)
                    type = SegmentType.LineTo;
                first = false;
                switch (type)
                {
                    case SegmentType.Close:
                        Close();
                        break;
                    case SegmentType.QuadBezierTo:
                        Add(type, buffer[0], buffer[1]);
                        break;
                    case SegmentType.CubicBezierTo:
                        Add(type, buffer[0], buffer[1], buffer[2]);
                        break;
                    default:
                        Add(type, buffer[0]);
                        break;
                }
            }
        }

        /// <summary>
        /// Make the shape read-only; it drops its spare capacity.
        /// </summary>
        public void Fixate()
        {
            fixated = true;
            segmentTypes.TrimExcess();
            points.TrimExcess();
        }

        public ISegment2DIterator CreateIterator()
        {
            return new Iterator(this);
        }

        /// <summary>
        /// Extend the bounds with the exact extents of the lines and curves.
        /// </summary>
        public void AddToBounds(Bounds2D bounds)
        {
            Point2D current = Point2D.Zero;
            Point2D start = Point2D.Zero;
            int pointIndex = 0;
            foreach (SegmentType type in segmentTypes)
            {
                switch (type)
                {
                    case SegmentType.MoveTo:
                    case SegmentType.LineTo:
                        current = points[pointIndex++];
                        if (type == SegmentType.MoveTo)
                            start = current;
                        bounds.Update(current);
                        break;
                    case SegmentType.QuadBezierTo:
                    case SegmentType.CubicBezierTo:
                        int count = GetPointCount(type);
                        Point2D[] curve = new Point2D[count + 1];
                        curve[0] = current;
                        points.CopyTo(pointIndex, curve, 1, count);
                        pointIndex += count;
                        ShapeTool.AddCurveToBounds(curve, bounds);
                        current = curve[count];
                        break;
                    case SegmentType.Close:
                        current = start;
                        break;
                }
            }
        }

        internal static int GetPointCount(SegmentType type)
        {
            switch (type)
            {
                case SegmentType.Close: return 0;
                case SegmentType.QuadBezierTo: return 2;
                case SegmentType.CubicBezierTo: return 3;
                default: return 1;
            }
        }

        private void Add(SegmentType type, params Point2D[] segmentPoints)
        {
            CheckNotFixated();
            segmentTypes.Add(type);
            points.AddRange(segmentPoints);
        }

        private void CheckNotFixated()
        {
            if (fixated)
                throw new InvalidOperationException("The shape is fixated and can't be changed.");
        }

        private class Iterator : ISegment2DIterator
        {
            private readonly GeneralShape2D shape;
            private int segmentIndex = -1;
            private int pointIndex;
            private int pointCount;

            public Iterator(GeneralShape2D shape)
            {
                this.shape = shape;
            }

            public bool MoveNext()
            {
                if (segmentIndex >= shape.segmentTypes.Count)
                    return false;
                pointIndex += pointCount;
                segmentIndex++;
                if (segmentIndex >= shape.segmentTypes.Count)
                    return false;
                pointCount = GetPointCount(shape.segmentTypes[segmentIndex]);
                return true;
            }

            public SegmentType Current(Point2D[] points, int offset)
            {
                shape.points.CopyTo(pointIndex, points, offset, pointCount);
                return shape.segmentTypes[segmentIndex];
            }
        }
    }
}
