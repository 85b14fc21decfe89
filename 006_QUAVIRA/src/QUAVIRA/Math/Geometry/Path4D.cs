using System;
using System.Collections.Generic;

namespace QUAVIRA.Math.Geometry
{
    /// <summary>
    /// A path in homogeneous coordinates: subpaths of lines and rational B-spline curves (exact
    /// arcs among them), each started by a move and optionally closed. The segments are in
    /// SegmentTypes; their points, counts and knots follow one another in Points, Ints and
    /// Doubles, as <see cref="PathSegmentType"/> tells.
    /// </summary>
    [Serializable]
    public class Path4D
    {
        /// <summary>
        /// A knot span is cut into at least this many parameter steps before the steps are halved
        /// until their chords are within epsilon.
        /// </summary>
        private const int MinStepsPerSpan = 4;
        private const int MaxDepth = 16;

        public Path4D()
        {
            SegmentTypes = new PathSegmentType[0];
            Points = new Vector4D[0];
            Ints = new int[0];
            Doubles = new double[0];
        }

        public PathSegmentType[] SegmentTypes { get; set; }

        public Vector4D[] Points { get; set; }

        public int[] Ints { get; set; }

        public double[] Doubles { get; set; }

        public Path4D Clone()
        {
            return new Path4D
            {
                SegmentTypes = (PathSegmentType[])SegmentTypes.Clone(),
                Points = (Vector4D[])Points.Clone(),
                Ints = (int[])Ints.Clone(),
                Doubles = (double[])Doubles.Clone()
            };
        }

        /// <summary>
        /// Transform the path in place (exact, curves included: a rational B-spline's control
        /// points carry its transform).
        /// </summary>
        public void Transform(Matrix4D transform)
        {
            for (int i = 0; i < Points.Length; i++)
                Points[i] = transform.Transform(Points[i]);
        }

        /// <summary>
        /// Call action with every point of the path, control points included.
        /// </summary>
        public void GetPoints(Action<Vector4D> action)
        {
            foreach (Vector4D p in Points)
                action(p);
        }

        /// <summary>
        /// Throw when the counts of points, ints and knots don't match the segments.
        /// </summary>
        public void AssertIsValid()
        {
            int points = 0, ints = 0, doubles = 0;
            foreach (PathSegmentType type in SegmentTypes)
            {
                switch (type)
                {
                    case PathSegmentType.Move:
                    case PathSegmentType.Line:
                        points++;
                        break;
                    case PathSegmentType.BSpline:
                    case PathSegmentType.NURBS:
                        if (ints >= Ints.Length)
                            throw new InvalidOperationException("Path has too few point counts.");
                        int n = Ints[ints++];
                        points += n - 1;
                        doubles += n + GetDegree(type) + 1;
                        break;
                }
            }
            if (points != Points.Length || ints != Ints.Length || doubles != Doubles.Length)
                throw new InvalidOperationException("Path's points, counts or knots don't match its segments.");
        }

        /// <summary>
        /// The given epsilon relative to the size of the path (the diagonal of its control
        /// points' bounds).
        /// </summary>
        public double GetAbsoluteEpsilon(double relativeEpsilon)
        {
            return GetAbsoluteEpsilon(relativeEpsilon, Matrix4D.Identity);
        }

        /// <summary>
        /// The given epsilon relative to the size of the path transformed.
        /// </summary>
        public double GetAbsoluteEpsilon(double relativeEpsilon, Matrix4D transform)
        {
            Bounds3D bounds = new Bounds3D();
            foreach (Vector4D p in Points)
                bounds.Update(transform.Transform(p));
            return bounds.Initialized ? relativeEpsilon * bounds.Delta.GetLength() : relativeEpsilon;
        }

        /// <summary>
        /// The 2D bounds of the path, curves flattened within a thousandth of its size.
        /// </summary>
        public Bounds2D GetBounds2D()
        {
            return GetBounds2D(-1e-3);
        }

        /// <summary>
        /// The 2D bounds of the path, curves flattened within epsilon; a negative epsilon is
        /// relative to the size of the path.
        /// </summary>
        public Bounds2D GetBounds2D(double epsilon)
        {
            Bounds2D bounds = new Bounds2D();
            double absolute = epsilon < 0 ? GetAbsoluteEpsilon(-epsilon) : epsilon;
            Render(absolute, false, () => { }, () => { }, () => { }, bounds.Update, 0);
            return bounds;
        }

        /// <summary>
        /// Walk the flattened path: startSubpath at the start of each subpath, closeSubpath when one
        /// is closed, endPath once at the end, addPoint with each point. Curves are flattened
        /// within epsilon. The flags are handed on by callers and change nothing here.
        /// </summary>
        public void Render(double epsilon, bool epsilonInTarget, Action startSubpath, Action closeSubpath,
            Action endPath, Action<Vector4D> addPoint, int flags)
        {
            Render(Matrix4D.Identity, epsilon, epsilonInTarget, startSubpath, closeSubpath, endPath, addPoint, flags);
        }

        /// <summary>
        /// Walk the flattened path transformed. epsilon is measured after the transform when
        /// epsilonInTarget is set, else in the path's own coordinates.
        /// </summary>
        public void Render(Matrix4D transform, double epsilon, bool epsilonInTarget, Action startSubpath,
            Action closeSubpath, Action endPath, Action<Vector4D> addPoint, int flags)
        {
            if (!epsilonInTarget)
                epsilon *= ShapeTool.GetScale(transform);
            Walk(transform, epsilon, startSubpath, closeSubpath, addPoint);
            endPath();
        }

        /// <summary>
        /// Walk the flattened path transformed, then moved by translation into 2D points. The
        /// flattening happens before the translation, so a large offset costs no precision.
        /// </summary>
        public void Render(Matrix4D transform, Matrix4D translation, double epsilon, bool epsilonInTarget,
            Action startSubpath, Action closeSubpath, Action endPath, Action<Point2D> addPoint, int flags)
        {
            Render(transform, epsilon, epsilonInTarget, startSubpath, closeSubpath, endPath,
                p => addPoint(translation.TransformToPoint2D(p)), flags);
        }

        /// <summary>
        /// Walk the flattened path without an end callback; the memory manager of the caller's
        /// context is not needed here.
        /// </summary>
        public void Render(double epsilon, bool epsilonInTarget, Action startSubpath, Action closeSubpath,
            Action<Vector4D> addPoint, object memoryManager)
        {
            Render(epsilon, epsilonInTarget, startSubpath, closeSubpath, () => { }, addPoint, 0);
        }

        public void Render(Matrix4D transform, double epsilon, bool epsilonInTarget, Action startSubpath,
            Action closeSubpath, Action<Vector4D> addPoint, object memoryManager)
        {
            Render(transform, epsilon, epsilonInTarget, startSubpath, closeSubpath, () => { }, addPoint, 0);
        }

        private void Walk(Matrix4D transform, double epsilon, Action startSubpath, Action closeSubpath,
            Action<Vector4D> addPoint)
        {
            int pointIndex = 0, intIndex = 0, doubleIndex = 0;
            Vector4D current = Vector4D.Zero;
            foreach (PathSegmentType type in SegmentTypes)
            {
                switch (type)
                {
                    case PathSegmentType.Move:
                        current = Points[pointIndex++];
                        startSubpath();
                        addPoint(transform.Transform(current));
                        break;
                    case PathSegmentType.Line:
                        current = Points[pointIndex++];
                        addPoint(transform.Transform(current));
                        break;
                    case PathSegmentType.BSpline:
                    case PathSegmentType.NURBS:
                        int degree = GetDegree(type);
                        int n = Ints[intIndex++];
                        Vector4D[] control = new Vector4D[n];
                        control[0] = transform.Transform(current);
                        for (int i = 1; i < n; i++)
                            control[i] = transform.Transform(Points[pointIndex++]);
                        double[] knots = new double[n + degree + 1];
                        Array.Copy(Doubles, doubleIndex, knots, 0, knots.Length);
                        doubleIndex += knots.Length;
                        FlattenSpline(degree, control, knots, epsilon, addPoint);
                        current = Points[pointIndex - 1];
                        break;
                    case PathSegmentType.Close:
                        closeSubpath();
                        break;
                }
            }
        }

        private static int GetDegree(PathSegmentType type)
        {
            return type == PathSegmentType.BSpline ? 2 : 3;
        }

        /// <summary>
        /// Add the points of the rational B-spline after its first, each knot span cut into steps
        /// whose chords stay within epsilon of the curve (tested at the step's middle, after the
        /// division by the weight).
        /// </summary>
        private static void FlattenSpline(int degree, Vector4D[] control, double[] knots, double epsilon,
            Action<Vector4D> addPoint)
        {
            for (int span = degree; span < control.Length; span++)
            {
                double t0 = knots[span], t1 = knots[span + 1];
                if (t1 <= t0)
                    continue;
                Vector4D previous = BSplineD.Evaluate(degree, control, knots, span, t0);
                for (int i = 1; i <= MinStepsPerSpan; i++)
                {
                    double ta = t0 + (t1 - t0) * (i - 1) / MinStepsPerSpan;
                    double tb = i == MinStepsPerSpan ? t1 : t0 + (t1 - t0) * i / MinStepsPerSpan;
                    Vector4D next = BSplineD.Evaluate(degree, control, knots, span, tb);
                    Subdivide(degree, control, knots, span, ta, previous, tb, next, epsilon, 0, addPoint);
                    previous = next;
                }
            }
        }

        private static void Subdivide(int degree, Vector4D[] control, double[] knots, int span, double ta,
            Vector4D a, double tb, Vector4D b, double epsilon, int depth, Action<Vector4D> addPoint)
        {
            double tm = 0.5 * (ta + tb);
            Vector4D m = BSplineD.Evaluate(degree, control, knots, span, tm);
            Point3D pa = a.ToPoint3D(), pb = b.ToPoint3D(), pm = m.ToPoint3D();
            double deviation = (pm - Point3D.GetWeighted(pa, pb, 0.5)).GetLength();
            if (depth < MaxDepth && deviation > epsilon)
            {
                Subdivide(degree, control, knots, span, ta, a, tm, m, epsilon, depth + 1, addPoint);
                Subdivide(degree, control, knots, span, tm, m, tb, b, epsilon, depth + 1, addPoint);
            }
            else
            {
                addPoint(b);
            }
        }

        /// <summary>
        /// Builds a <see cref="Path4D"/> segment by segment.
        /// </summary>
        public class Builder
        {
            private bool atStartOfPath = true;

            public Builder()
                : this(16, 16, 4, 16)
            {
            }

            public Builder(int pointCapacity, int segmentCapacity, int intCapacity, int doubleCapacity)
            {
                Points = new List<Vector4D>(pointCapacity);
                SegmentTypes = new List<PathSegmentType>(segmentCapacity);
                Ints = new List<int>(intCapacity);
                Doubles = new List<double>(doubleCapacity);
            }

            public List<Vector4D> Points { get; }

            public List<PathSegmentType> SegmentTypes { get; }

            public List<int> Ints { get; }

            public List<double> Doubles { get; }

            /// <summary>
            /// Whether no subpath is open: at the start, or after a close or an end of a subpath.
            /// </summary>
            public bool IsAtStartOfPath()
            {
                return atStartOfPath;
            }

            public void MoveTo(Vector4D p)
            {
                SegmentTypes.Add(PathSegmentType.Move);
                Points.Add(p);
                atStartOfPath = false;
            }

            public void LineTo(Vector4D p)
            {
                SegmentTypes.Add(PathSegmentType.Line);
                Points.Add(p);
                atStartOfPath = false;
            }

            /// <summary>
            /// A move or a line to the point, as the type says.
            /// </summary>
            public void To(PathSegmentType type, Vector4D p)
            {
                if (type == PathSegmentType.Move)
                    MoveTo(p);
                else
                    LineTo(p);
            }

            /// <summary>
            /// An arc of the unit circle from the current point (at startAngle) to endAngle,
            /// placed by the transform: one rational quadratic B-spline of a quarter turn at most
            /// a piece, exact. Counterclockwise, or clockwise (the long way round when endAngle
            /// lies above startAngle) when clockwise is set.
            /// </summary>
            public void AddArc(Matrix4D transform, double startAngle, double endAngle, bool clockwise)
            {
                double sweep = endAngle - startAngle;
                if (clockwise)
                    sweep -= 2 * System.Math.PI;
                int pieces = System.Math.Max(1, (int)System.Math.Ceiling(System.Math.Abs(sweep) / (0.5 * System.Math.PI) - 1e-9));
                double step = sweep / pieces;
                double weight = System.Math.Cos(0.5 * step);
                SegmentTypes.Add(PathSegmentType.BSpline);
                Ints.Add(2 * pieces + 1);
                Doubles.AddRange(new double[] { 0, 0, 0 });
                for (int i = 0; i < pieces; i++)
                {
                    double middle = startAngle + (i + 0.5) * step;
                    double end = startAngle + (i + 1) * step;
                    // The middle control point lies on the bisector at 1 / weight; in homogeneous
                    // coordinates that is the unit direction with the weight as W.
                    Points.Add(transform.Transform(new Vector4D(System.Math.Cos(middle), System.Math.Sin(middle), 0, weight)));
                    Points.Add(transform.Transform(new Vector4D(System.Math.Cos(end), System.Math.Sin(end), 0, 1)));
                    Doubles.Add(i + 1);
                    Doubles.Add(i + 1);
                }
                Doubles.Add(pieces);
                atStartOfPath = false;
            }

            /// <summary>
            /// Add the segments of the other builder after these.
            /// </summary>
            public void Append(Builder other)
            {
                Points.AddRange(other.Points);
                SegmentTypes.AddRange(other.SegmentTypes);
                Ints.AddRange(other.Ints);
                Doubles.AddRange(other.Doubles);
                atStartOfPath = other.atStartOfPath;
            }

            /// <summary>
            /// A quadratic Bezier from the current point: control point and end in points[0] and
            /// points[1].
            /// </summary>
            public void QuadBezierTo(IList<Vector4D> points)
            {
                SegmentTypes.Add(PathSegmentType.BSpline);
                Ints.Add(3);
                Points.Add(points[0]);
                Points.Add(points[1]);
                Doubles.AddRange(new double[] { 0, 0, 0, 1, 1, 1 });
            }

            /// <summary>
            /// A cubic Bezier from the current point: control points and end in points[0..2].
            /// </summary>
            public void CubicBezierTo(IList<Vector4D> points)
            {
                SegmentTypes.Add(PathSegmentType.NURBS);
                Ints.Add(4);
                Points.Add(points[0]);
                Points.Add(points[1]);
                Points.Add(points[2]);
                Doubles.AddRange(new double[] { 0, 0, 0, 0, 1, 1, 1, 1 });
            }

            /// <summary>
            /// Close the open subpath.
            /// </summary>
            public void Close()
            {
                SegmentTypes.Add(PathSegmentType.Close);
                atStartOfPath = true;
            }

            /// <summary>
            /// End the open subpath without closing it.
            /// </summary>
            public void EndPath()
            {
                atStartOfPath = true;
            }

            /// <summary>
            /// End building: the open subpath ends.
            /// </summary>
            public void End()
            {
                EndPath();
            }

            public void Clear()
            {
                Points.Clear();
                SegmentTypes.Clear();
                Ints.Clear();
                Doubles.Clear();
                atStartOfPath = true;
            }

            public Path4D GetPath()
            {
                return new Path4D
                {
                    SegmentTypes = SegmentTypes.ToArray(),
                    Points = Points.ToArray(),
                    Ints = Ints.ToArray(),
                    Doubles = Doubles.ToArray()
                };
            }
        }
    }
}
