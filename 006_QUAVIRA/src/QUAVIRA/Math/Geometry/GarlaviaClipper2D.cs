using System;
using System.Collections.Generic;

namespace QUAVIRA.Math.Geometry
{
    /// <summary>
    /// Clips 2D polylines and polygons to the region of clip polygons under a fill rule, and
    /// combines polygon regions (intersection, union, difference, exclusive or). Polylines go
    /// through <see cref="GarlaviaClipper2DT{T}"/>. Regions are combined by cutting every edge at
    /// every crossing and keeping the pieces that have the result's inside on one side only, so
    /// each kept piece runs with the inside on its left; the pieces are then joined into loops.
    /// </summary>
    public class GarlaviaClipper2D
    {
        private readonly IList<Polygon2D> clip;
        private readonly bool reverseClipRegion;
        private readonly PolygonFillMode fillMode;
        private readonly GarlaviaClipper2DT<DoubleValue> lineClipper;

        public GarlaviaClipper2D(IList<Polygon2D> clip, PolygonFillMode fillMode)
            : this(clip, false, fillMode)
        {
        }

        /// <summary>
        /// reverseClipRegion keeps what lies outside the polygons.
        /// </summary>
        public GarlaviaClipper2D(IList<Polygon2D> clip, bool reverseClipRegion, PolygonFillMode fillMode)
        {
            this.clip = clip;
            this.reverseClipRegion = reverseClipRegion;
            this.fillMode = fillMode;
            List<IList<Point2DT<DoubleValue>>> polygons = new List<IList<Point2DT<DoubleValue>>>(clip.Count);
            foreach (Polygon2D polygon in clip)
                polygons.Add(Tag(polygon));
            lineClipper = new GarlaviaClipper2DT<DoubleValue>(polygons, reverseClipRegion, fillMode);
        }

        /// <summary>
        /// The parts of the polylines inside the region; clipped tells whether anything was cut
        /// off.
        /// </summary>
        public IList<Polyline2D> Clip(IList<Polyline2D> subject, out bool clipped)
        {
            List<Polyline2DT<DoubleValue>> tagged = new List<Polyline2DT<DoubleValue>>(subject.Count);
            foreach (Polyline2D polyline in subject)
                tagged.Add(new Polyline2DT<DoubleValue>(polyline.Closed, Tag(polyline)));
            IList<Polyline2DT<DoubleValue>> pieces = lineClipper.Clip(tagged, out clipped);
            List<Polyline2D> result = new List<Polyline2D>(pieces.Count);
            foreach (Polyline2DT<DoubleValue> piece in pieces)
            {
                Polyline2D polyline = new Polyline2D(piece.Count, piece.Closed);
                foreach (Point2DT<DoubleValue> p in piece)
                    polyline.Add(p.Position);
                result.Add(polyline);
            }
            return result;
        }

        /// <summary>
        /// The region of the subject polygons (even-odd) inside the clip region, as polygons with
        /// their inside on the left; clipped tells whether the result differs from the subject.
        /// </summary>
        public IList<Polygon2D> Clip(IList<Polygon2D> subject, out bool clipped)
        {
            return Combine(clip, reverseClipRegion, fillMode, subject, PolygonFillMode.EvenOdd,
                (inClip, inSubject) => inClip && inSubject, out clipped);
        }

        /// <summary>
        /// Combine the region of the clip polygons (reversed when reverseClipRegion is set) with
        /// that of the subject polygons, both under the fill mode: Intersection keeps what is in
        /// both, Union what is in either, Difference what is in the subject and not in the clip
        /// region, ExclusiveOr what is in just one.
        /// </summary>
        public static IList<Polygon2D> Clip(IGarlaviaClipOperation operation, IList<Polygon2D> clip, bool reverseClipRegion,
            IList<Polygon2D> subject, PolygonFillMode fillMode)
        {
            Func<bool, bool, bool> rule;
            if (operation == GarlaviaClipOperation.Intersection)
                rule = (c, s) => c && s;
            else if (operation == GarlaviaClipOperation.Union)
                rule = (c, s) => c || s;
            else if (operation == GarlaviaClipOperation.Difference)
                rule = (c, s) => s && !c;
            else if (operation == GarlaviaClipOperation.ExclusiveOr)
                rule = (c, s) => c != s;
            else
                throw new ArgumentException("Unknown clip operation.", nameof(operation));
            bool clipped;
            return Combine(clip, reverseClipRegion, fillMode, subject, fillMode, rule, out clipped);
        }

        private static List<Point2DT<DoubleValue>> Tag(IList<Point2D> points)
        {
            List<Point2DT<DoubleValue>> result = new List<Point2DT<DoubleValue>>(points.Count);
            foreach (Point2D p in points)
                result.Add(new Point2DT<DoubleValue>(p, new DoubleValue(0)));
            return result;
        }

        private struct Edge
        {
            public Point2D Start;
            public Point2D End;
            public bool FromSubject;
        }

        private static IList<Polygon2D> Combine(IList<Polygon2D> clip, bool reverseClip, PolygonFillMode clipFillMode,
            IList<Polygon2D> subject, PolygonFillMode subjectFillMode, Func<bool, bool, bool> rule, out bool clipped)
        {
            List<Edge> edges = new List<Edge>();
            Bounds2D bounds = new Bounds2D();
            AddEdges(clip, false, edges, bounds);
            AddEdges(subject, true, edges, bounds);
            List<Polygon2D> result = new List<Polygon2D>();
            clipped = false;
            if (!bounds.Initialized)
                return result;
            double size = System.Math.Max(bounds.Delta.X, bounds.Delta.Y);
            double snap = size * 1e-9;
            double offset = size * 1e-7;
            Func<Point2D, bool> inside = p =>
                rule(IsInside(clip, p, clipFillMode) != reverseClip, IsInside(subject, p, subjectFillMode));

            // Cut every edge where any other edge crosses or touches it.
            List<double>[] cuts = new List<double>[edges.Count];
            for (int i = 0; i < edges.Count; i++)
                cuts[i] = new List<double> { 0, 1 };
            for (int i = 0; i < edges.Count; i++)
            {
                for (int j = i + 1; j < edges.Count; j++)
                    AddCuts(edges[i], edges[j], cuts[i], cuts[j], snap);
            }

            // Keep the pieces with the result's inside on one side only, turned so it is on the
            // left; a piece that two edges share is kept once.
            Dictionary<(long, long), List<Point2D>> outgoing = new Dictionary<(long, long), List<Point2D>>();
            HashSet<((long, long), (long, long))> kept = new HashSet<((long, long), (long, long))>();
            for (int i = 0; i < edges.Count; i++)
            {
                Edge edge = edges[i];
                cuts[i].Sort();
                for (int k = 1; k < cuts[i].Count; k++)
                {
                    Point2D a = Point2D.GetWeighted(edge.End, edge.Start, cuts[i][k - 1]);
                    Point2D b = Point2D.GetWeighted(edge.End, edge.Start, cuts[i][k]);
                    Vector2D d = b - a;
                    double length = d.GetLength();
                    if (length <= snap)
                        continue;
                    Point2D middle = Point2D.GetWeighted(a, b, 0.5);
                    Vector2D left = new Vector2D(-d.Y, d.X) * (offset / length);
                    bool insideLeft = inside(middle + left);
                    bool insideRight = inside(middle - left);
                    if (insideLeft == insideRight)
                    {
                        if (edge.FromSubject && !insideLeft)
                            clipped = true;
                        continue;
                    }
                    if (!edge.FromSubject)
                        clipped = true;
                    if (!insideLeft)
                    {
                        Point2D t = a;
                        a = b;
                        b = t;
                    }
                    (long, long) ka = Key(a, snap), kb = Key(b, snap);
                    if (!kept.Add((ka, kb)))
                        continue;
                    if (!outgoing.TryGetValue(ka, out List<Point2D> list))
                        outgoing[ka] = list = new List<Point2D>();
                    list.Add(b);
                }
            }

            // Join the pieces into loops.
            foreach ((long, long) startKey in new List<(long, long)>(outgoing.Keys))
            {
                while (outgoing.TryGetValue(startKey, out List<Point2D> starts) && starts.Count > 0)
                {
                    Polygon2D loop = new Polygon2D();
                    (long, long) key = startKey;
                    while (outgoing.TryGetValue(key, out List<Point2D> next) && next.Count > 0)
                    {
                        Point2D p = next[next.Count - 1];
                        next.RemoveAt(next.Count - 1);
                        loop.Add(p);
                        key = Key(p, snap);
                        if (key == startKey)
                            break;
                    }
                    if (loop.Count > 2)
                        result.Add(loop);
                }
            }
            return result;
        }

        private static void AddEdges(IList<Polygon2D> polygons, bool fromSubject, List<Edge> edges, Bounds2D bounds)
        {
            foreach (Polygon2D polygon in polygons)
            {
                for (int i = 0; i < polygon.Count; i++)
                {
                    Point2D a = polygon[i], b = polygon[(i + 1) % polygon.Count];
                    bounds.Update(a);
                    if (a != b)
                        edges.Add(new Edge { Start = a, End = b, FromSubject = fromSubject });
                }
            }
        }

        /// <summary>
        /// The parameters where two edges cross, or where an end of one lies on the other.
        /// </summary>
        private static void AddCuts(Edge e, Edge f, List<double> cutsE, List<double> cutsF, double snap)
        {
            Vector2D r = e.End - e.Start, s = f.End - f.Start, q = f.Start - e.Start;
            double denominator = Vector2D.CrossProduct(r, s);
            if (System.Math.Abs(denominator) > 1e-12 * r.GetLength() * s.GetLength())
            {
                double t = Vector2D.CrossProduct(q, s) / denominator;
                double u = Vector2D.CrossProduct(q, r) / denominator;
                if (t > 0 && t < 1 && u >= -1e-12 && u <= 1 + 1e-12)
                    cutsE.Add(t);
                if (u > 0 && u < 1 && t >= -1e-12 && t <= 1 + 1e-12)
                    cutsF.Add(u);
                return;
            }
            // Parallel: ends of one that lie on the other cut it.
            AddEndCut(e, f.Start, cutsE, snap);
            AddEndCut(e, f.End, cutsE, snap);
            AddEndCut(f, e.Start, cutsF, snap);
            AddEndCut(f, e.End, cutsF, snap);
        }

        private static void AddEndCut(Edge e, Point2D p, List<double> cuts, double snap)
        {
            Vector2D d = e.End - e.Start;
            double lengthSquared = d.GetLengthSquared();
            double t = Vector2D.DotProduct(p - e.Start, d) / lengthSquared;
            if (t > 0 && t < 1 && System.Math.Abs(Vector2D.CrossProduct(p - e.Start, d)) / System.Math.Sqrt(lengthSquared) <= snap)
                cuts.Add(t);
        }

        private static bool IsInside(IList<Polygon2D> polygons, Point2D p, PolygonFillMode fillMode)
        {
            int winding = 0;
            foreach (Polygon2D polygon in polygons)
            {
                for (int i = 0; i < polygon.Count; i++)
                {
                    Point2D a = polygon[i], b = polygon[(i + 1) % polygon.Count];
                    if (a.Y <= p.Y)
                    {
                        if (b.Y > p.Y && Vector2D.CrossProduct(b - a, p - a) > 0)
                            winding++;
                    }
                    else if (b.Y <= p.Y && Vector2D.CrossProduct(b - a, p - a) < 0)
                    {
                        winding--;
                    }
                }
            }
            return fillMode == PolygonFillMode.NonZero ? winding != 0 : (winding & 1) != 0;
        }

        private static (long, long) Key(Point2D p, double snap)
        {
            return ((long)System.Math.Round(p.X / snap), (long)System.Math.Round(p.Y / snap));
        }
    }
}
