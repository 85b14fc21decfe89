using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace QUAVIRA.Math.Geometry
{
    /// <summary>
    /// Flattening of 2D shapes to polylines within a given distance, and their conversion to GDI+
    /// paths.
    /// </summary>
    public static class ShapeTool
    {
        /// <summary>
        /// The shape without segments.
        /// </summary>
        public static readonly IShape2D NullShape = NullShape2D.Instance;

        private const int MaxCurveSegments = 1000;

        /// <summary>
        /// The shape as polylines, one a subpath, curves flattened so that no point of a curve is
        /// farther than epsilon from the polyline. A closed subpath gives a closed polyline.
        /// </summary>
        public static Polyline2DCollection GetFlattened(IShape2D shape, double epsilon)
        {
            Polyline2DCollection result = new Polyline2DCollection();
            Polyline2D current = null;
            Render2D(shape, epsilon,
                p =>
                {
                    current = new Polyline2D();
                    current.Add(p);
                    result.Add(current);
                },
                () => current.Closed = true,
                p => current.Add(p),
                new Point2D[3]);
            return result;
        }

        public static IList<Polyline3D> ToPolyline3Ds(this IList<Polyline2D> polylines, Matrix4D transform)
        {
            List<Polyline3D> result = new List<Polyline3D>(polylines.Count);
            foreach (Polyline2D polyline in polylines)
                result.Add(polyline.ToPolyline3D(transform));
            return result;
        }

        /// <summary>
        /// Walk the flattened shape: moveTo starts a subpath at a point, lineTo adds a point to it,
        /// close closes it. Curves are flattened within epsilon; buffer holds 3 points for the
        /// iteration.
        /// </summary>
        public static void Render2D(IShape2D shape, double epsilon, Action<Point2D> moveTo, Action close,
            Action<Point2D> lineTo, Point2D[] buffer)
        {
            Walk(shape, buffer, Matrix4D.Identity, epsilon,
                p => moveTo((Point2D)p), close, p => lineTo((Point2D)p), false);
        }

        /// <summary>
        /// Walk the flattened shape transformed into homogeneous coordinates: startSubpath is called
        /// at the start of every subpath, closeSubpath when one is closed, addPoint for each of its
        /// points. epsilon is measured after the transform when epsilonInTarget is set, else in the
        /// shape's own coordinates.
        /// </summary>
        public static void Render4D(Matrix4D transform, IShape2D shape, double epsilon, bool epsilonInTarget,
            Action startSubpath, Action closeSubpath, Action<Vector4D> addPoint, Point2D[] buffer)
        {
            Walk(shape, buffer, transform, epsilon,
                p =>
                {
                    startSubpath();
                    addPoint(p);
                },
                closeSubpath, addPoint, epsilonInTarget);
        }

        /// <summary>
        /// The shape as a GDI+ path, with the fill mode of a <see cref="GeneralShape2D"/>.
        /// </summary>
        public static GraphicsPath ToGraphicsPath(IShape2D shape)
        {
            GraphicsPath path = new GraphicsPath();
            GeneralShape2D general = shape as GeneralShape2D;
            if (general != null && general.FillMode == FillMode.Winding)
                path.FillMode = System.Drawing.Drawing2D.FillMode.Winding;
            ISegment2DIterator iterator = shape.CreateIterator();
            Point2D[] p = new Point2D[3];
            Point2D current = Point2D.Zero;
            while (iterator.MoveNext())
            {
                switch (iterator.Current(p, 0))
                {
                    case SegmentType.MoveTo:
                        path.StartFigure();
                        current = p[0];
                        break;
                    case SegmentType.LineTo:
                        path.AddLine(ToPointF(current), ToPointF(p[0]));
                        current = p[0];
                        break;
                    case SegmentType.QuadBezierTo:
                        // The quadratic raised to a cubic: its inner points lie 2/3 of the way to the
                        // control point.
                        path.AddBezier(ToPointF(current), ToPointF(current + 2.0 / 3.0 * (p[0] - current)),
                            ToPointF(p[1] + 2.0 / 3.0 * (p[0] - p[1])), ToPointF(p[1]));
                        current = p[1];
                        break;
                    case SegmentType.CubicBezierTo:
                        path.AddBezier(ToPointF(current), ToPointF(p[0]), ToPointF(p[1]), ToPointF(p[2]));
                        current = p[2];
                        break;
                    case SegmentType.Close:
                        path.CloseFigure();
                        break;
                }
            }
            return path;
        }

        /// <summary>
        /// Extend the bounds with the exact extents of a quadratic (3 points) or cubic (4 points)
        /// Bezier curve: its ends and the points where a coordinate's derivative is zero.
        /// </summary>
        internal static void AddCurveToBounds(Point2D[] curve, Bounds2D bounds)
        {
            bounds.Update(curve[0]);
            bounds.Update(curve[curve.Length - 1]);
            List<double> roots = new List<double>();
            for (int axis = 0; axis < 2; axis++)
            {
                roots.Clear();
                double[] c = new double[curve.Length];
                for (int i = 0; i < c.Length; i++)
                    c[i] = axis == 0 ? curve[i].X : curve[i].Y;
                if (c.Length == 3)
                {
                    // B'(t) / 2 = (p1 - p0) + t (p0 - 2 p1 + p2)
                    double a = c[0] - 2 * c[1] + c[2];
                    if (a != 0)
                        roots.Add((c[0] - c[1]) / a);
                }
                else
                {
                    // B'(t) / 3 = (p1 - p0) + 2 t (p0 - 2 p1 + p2) + t^2 (p3 - 3 p2 + 3 p1 - p0)
                    MathUtil.GetQuadraticPolynomialRoots(
                        new double[] { c[1] - c[0], 2 * (c[0] - 2 * c[1] + c[2]), c[3] - 3 * c[2] + 3 * c[1] - c[0] }, roots);
                }
                foreach (double t in roots)
                {
                    if (t > 0 && t < 1)
                        bounds.Update(Evaluate(curve, t));
                }
            }
        }

        /// <summary>
        /// The point of a quadratic or cubic Bezier curve at parameter t in [0, 1].
        /// </summary>
        internal static Point2D Evaluate(Point2D[] curve, double t)
        {
            double s = 1 - t;
            if (curve.Length == 3)
                return new Point2D(
                    s * s * curve[0].X + 2 * s * t * curve[1].X + t * t * curve[2].X,
                    s * s * curve[0].Y + 2 * s * t * curve[1].Y + t * t * curve[2].Y);
            double b0 = s * s * s, b1 = 3 * s * s * t, b2 = 3 * s * t * t, b3 = t * t * t;
            return new Point2D(
                b0 * curve[0].X + b1 * curve[1].X + b2 * curve[2].X + b3 * curve[3].X,
                b0 * curve[0].Y + b1 * curve[1].Y + b2 * curve[2].Y + b3 * curve[3].Y);
        }

        /// <summary>
        /// The number of equal parameter steps that keep the chords of a Bezier curve within
        /// epsilon of it: a chord over a parameter step h lies within h^2 max|B''| / 8 of the
        /// curve, and max|B''| is 2 |p0 - 2 p1 + p2| for a quadratic and at most 6 times the larger
        /// second difference for a cubic.
        /// </summary>
        internal static int GetSegmentCount(Point2D[] curve, double epsilon)
        {
            double d = ((Vector2D)(curve[0] - 2 * (Vector2D)curve[1] + (Vector2D)curve[2])).GetLength();
            double factor = 0.25;
            if (curve.Length == 4)
            {
                d = System.Math.Max(d, ((Vector2D)(curve[1] - 2 * (Vector2D)curve[2] + (Vector2D)curve[3])).GetLength());
                factor = 0.75;
            }
            if (d == 0)
                return 1;
            if (!(epsilon > 0))
                return MaxCurveSegments;
            return (int)System.Math.Min(MaxCurveSegments, System.Math.Max(1, System.Math.Ceiling(System.Math.Sqrt(factor * d / epsilon))));
        }

        /// <summary>
        /// Scale of the transform around the shape: how far a unit step moves, at most, in the
        /// transformed X and Y (divided by the weight of the origin).
        /// </summary>
        internal static double GetScale(Matrix4D transform)
        {
            double w = System.Math.Abs(transform.M33);
            if (w == 0)
                w = 1;
            double sx = System.Math.Sqrt(transform.M00 * transform.M00 + transform.M10 * transform.M10 + transform.M20 * transform.M20);
            double sy = System.Math.Sqrt(transform.M01 * transform.M01 + transform.M11 * transform.M11 + transform.M21 * transform.M21);
            return System.Math.Max(sx, sy) / w;
        }

        private static void Walk(IShape2D shape, Point2D[] buffer, Matrix4D transform, double epsilon,
            Action<Vector4D> moveTo, Action close, Action<Vector4D> lineTo, bool epsilonInTarget)
        {
            if (buffer == null || buffer.Length < 3)
                buffer = new Point2D[3];
            double localEpsilon = epsilonInTarget ? epsilon / GetScale(transform) : epsilon;
            ISegment2DIterator iterator = shape.CreateIterator();
            Point2D current = Point2D.Zero;
            while (iterator.MoveNext())
            {
                SegmentType type = iterator.Current(buffer, 0);
                switch (type)
                {
                    case SegmentType.MoveTo:
                        current = buffer[0];
                        moveTo(transform.TransformTo4D(current));
                        break;
                    case SegmentType.LineTo:
                        current = buffer[0];
                        lineTo(transform.TransformTo4D(current));
                        break;
                    case SegmentType.QuadBezierTo:
                    case SegmentType.CubicBezierTo:
                        Point2D[] curve = type == SegmentType.QuadBezierTo
                            ? new Point2D[] { current, buffer[0], buffer[1] }
                            : new Point2D[] { current, buffer[0], buffer[1], buffer[2] };
                        int count = GetSegmentCount(curve, localEpsilon);
                        for (int i = 1; i < count; i++)
                            lineTo(transform.TransformTo4D(Evaluate(curve, (double)i / count)));
                        current = curve[curve.Length - 1];
                        lineTo(transform.TransformTo4D(current));
                        break;
                    case SegmentType.Close:
                        close();
                        break;
                }
            }
        }

        /// <summary>
        /// The flattened shape transformed into homogeneous coordinates, one polyline a subpath.
        /// </summary>
        internal static IList<Polyline4D> ToPolylines4D(IShape2D shape, Matrix4D transform, double epsilon)
        {
            List<Polyline4D> result = new List<Polyline4D>();
            Polyline4D current = null;
            Walk(shape, null, transform, epsilon,
                p =>
                {
                    current = new Polyline4D();
                    current.Add(p);
                    result.Add(current);
                },
                () => current.Closed = true,
                p => current.Add(p),
                false);
            return result;
        }

        /// <summary>
        /// An epsilon for tests that need only the rough course of the shape: a thousandth of the
        /// diagonal of its bounds.
        /// </summary>
        internal static double GetBoundsEpsilon(IShape2D shape)
        {
            Bounds2D bounds = new Bounds2D();
            shape.AddToBounds(bounds);
            return bounds.Initialized ? 1e-3 * bounds.Delta.GetLength() : 0;
        }

        /// <summary>
        /// A copy of the shape with its points transformed and projected onto the XY plane.
        /// </summary>
        internal static GeneralShape2D Transform(IShape2D shape, Matrix4D transform)
        {
            GeneralShape2D result = new GeneralShape2D();
            if (shape is GeneralShape2D general)
                result.FillMode = general.FillMode;
            ISegment4DIterator iterator = new Segment4DIterator(shape.CreateIterator(), transform);
            Vector4D[] p = new Vector4D[3];
            while (iterator.MoveNext())
            {
                switch (iterator.Current(p, 0))
                {
                    case SegmentType.MoveTo:
                        result.MoveTo(p[0].ToPoint2D());
                        break;
                    case SegmentType.LineTo:
                        result.LineTo(p[0].ToPoint2D());
                        break;
                    case SegmentType.QuadBezierTo:
                        result.QuadTo(p[0].ToPoint2D(), p[1].ToPoint2D());
                        break;
                    case SegmentType.CubicBezierTo:
                        result.CubicTo(p[0].ToPoint2D(), p[1].ToPoint2D(), p[2].ToPoint2D());
                        break;
                    case SegmentType.Close:
                        result.Close();
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// The segments of a 2D shape with their points transformed into homogeneous coordinates.
        /// </summary>
        internal class Segment4DIterator : ISegment4DIterator
        {
            private readonly ISegment2DIterator iterator;
            private readonly Matrix4D transform;
            private readonly Point2D[] buffer = new Point2D[3];

            public Segment4DIterator(ISegment2DIterator iterator, Matrix4D transform)
            {
                this.iterator = iterator;
                this.transform = transform;
            }

            public bool MoveNext()
            {
                return iterator.MoveNext();
            }

            public SegmentType Current(Vector4D[] points, int offset)
            {
                SegmentType type = iterator.Current(buffer, 0);
                int count = GeneralShape2D.GetPointCount(type);
                for (int i = 0; i < count; i++)
                    points[offset + i] = transform.TransformTo4D(buffer[i]);
                return type;
            }
        }

        private static PointF ToPointF(Point2D p)
        {
            return new PointF((float)p.X, (float)p.Y);
        }
    }
}
