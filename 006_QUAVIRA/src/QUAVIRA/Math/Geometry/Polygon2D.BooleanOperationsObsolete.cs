/*
 * Computes the edge classification behind polygon union, intersection, difference and exclusive or
 * between two sets of polygons, A and B. Each ClassifyFor method breaks the polygons into edges,
 * splits the edges of both sets where they meet (SplitIntersectingPolygons), rebuilds the split
 * edges as Simplex objects, flags edges that A and B share, and then tests every split edge
 * against the other set's unsplit edges to set its Kept and Reversed flags. The split step gives
 * both sets the same point value at each meeting point, which the exact-equality match in
 * MarkCoincidentSimplices needs. The methods stop at setting those flags on the returned lists.
 */
#nullable disable
using System;
using System.Collections.Generic;
using QUAVIRA.Math;

namespace QUAVIRA.Math.Geometry;

public partial class Polygon2D : List<Point2D>, IShape2D
{
    public static partial class BooleanOperationsObsolete
    {
        /// <summary>
        /// Snaps each vertex of polygons, in place, to the first approximately equal vertex of each
        /// reference polygon, so points that differ only within tolerance become identical values.
        /// Reference polygons are scanned in order, and a later match overwrites an earlier one, so
        /// a vertex near vertices of several reference polygons ends up with the last one's value.
        /// Cost grows with the product of all vertex counts.
        /// </summary>
        private static void ReconcileVertices(Polygon2D[] referencePolygons, Polygon2D[] polygons, double tolerance)
        {
            for (int i = 0; i < polygons.Length; i++)
            {
                Polygon2D polygon = polygons[i];
                for (int j = 0; j < referencePolygons.Length; j++)
                {
                    Polygon2D referencePolygon = referencePolygons[j];
                    for (int k = 0; k < polygon.Count; k++)
                    {
                        Point2D vertex = polygon[k];
                        for (int l = 0; l < referencePolygon.Count; l++)
                        {
                            if (Point2D.AreApproxEqual(vertex, referencePolygon[l], tolerance))
                            {
                                // The vertex takes the reference value itself; break stops at the
                                // first match within this reference polygon.
                                polygon[k] = referencePolygon[l];
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills simplicesA and simplicesB with the split edges of each set, flagged for a union.
        /// The originals are extracted before splitting, so each edge is tested against the other
        /// set's unsplit edges, while the split edges are what come back. The other three
        /// ClassifyFor methods take the same steps and differ only in which Simplex rule they call.
        /// </summary>
        internal static void ClassifyForUnion(IList<Polygon2D> polygonsA, IList<Polygon2D> polygonsB, out List<Polygon2D.BooleanOperationsObsolete.Simplex> simplicesA, out List<Polygon2D.BooleanOperationsObsolete.Simplex> simplicesB, double tolerance)
        {
            List<Polygon2D.BooleanOperationsObsolete.Simplex> originalA = Polygon2D.BooleanOperationsObsolete.ExtractSimplices(polygonsA);
            List<Polygon2D.BooleanOperationsObsolete.Simplex> originalB = Polygon2D.BooleanOperationsObsolete.ExtractSimplices(polygonsB);
            List<Polygon2D> splitA, splitB;
            Polygon2D.BooleanOperationsObsolete.SplitIntersectingPolygons(polygonsA, polygonsB, out splitA, out splitB, tolerance);
            simplicesA = Polygon2D.BooleanOperationsObsolete.ExtractSimplices(splitA);
            simplicesB = Polygon2D.BooleanOperationsObsolete.ExtractSimplices(splitB);
            // Must run before the per-edge rules: they read the shared flags, and Classify skips
            // its own shared test once a flag is set.
            Polygon2D.BooleanOperationsObsolete.MarkCoincidentSimplices(simplicesA, simplicesB);
            foreach (Polygon2D.BooleanOperationsObsolete.Simplex simplex in simplicesA)
            {
                // Each split A edge is tested against B's original edges, not against B's split
                // ones.
                simplex.ClassifyForUnionA(originalB, tolerance);
            }
            foreach (Polygon2D.BooleanOperationsObsolete.Simplex simplex in simplicesB)
            {
                simplex.ClassifyForUnionB(originalA, tolerance);
            }
        }

        /// <summary>
        /// Same steps as ClassifyForUnion, ending with the intersection rules, under which edges
        /// inside the other set stay instead of edges outside it.
        /// </summary>
        internal static void ClassifyForIntersection(IList<Polygon2D> polygonsA, IList<Polygon2D> polygonsB, out List<Polygon2D.BooleanOperationsObsolete.Simplex> simplicesA, out List<Polygon2D.BooleanOperationsObsolete.Simplex> simplicesB, double tolerance)
        {
            List<Polygon2D.BooleanOperationsObsolete.Simplex> originalA = Polygon2D.BooleanOperationsObsolete.ExtractSimplices(polygonsA);
            List<Polygon2D.BooleanOperationsObsolete.Simplex> originalB = Polygon2D.BooleanOperationsObsolete.ExtractSimplices(polygonsB);
            List<Polygon2D> splitA, splitB;
            Polygon2D.BooleanOperationsObsolete.SplitIntersectingPolygons(polygonsA, polygonsB, out splitA, out splitB, tolerance);
            simplicesA = Polygon2D.BooleanOperationsObsolete.ExtractSimplices(splitA);
            simplicesB = Polygon2D.BooleanOperationsObsolete.ExtractSimplices(splitB);
            Polygon2D.BooleanOperationsObsolete.MarkCoincidentSimplices(simplicesA, simplicesB);
            foreach (Polygon2D.BooleanOperationsObsolete.Simplex simplex in simplicesA)
            {
                simplex.ClassifyForIntersectionA(originalB, tolerance);
            }
            foreach (Polygon2D.BooleanOperationsObsolete.Simplex simplex in simplicesB)
            {
                simplex.ClassifyForIntersectionB(originalA, tolerance);
            }
        }

        /// <summary>
        /// Same steps for A minus B; the B rule also sets Reversed on every B edge, kept or not.
        /// </summary>
        internal static void ClassifyForDifference(IList<Polygon2D> polygonsA, IList<Polygon2D> polygonsB, out List<Polygon2D.BooleanOperationsObsolete.Simplex> simplicesA, out List<Polygon2D.BooleanOperationsObsolete.Simplex> simplicesB, double tolerance)
        {
            List<Polygon2D.BooleanOperationsObsolete.Simplex> originalA = Polygon2D.BooleanOperationsObsolete.ExtractSimplices(polygonsA);
            List<Polygon2D.BooleanOperationsObsolete.Simplex> originalB = Polygon2D.BooleanOperationsObsolete.ExtractSimplices(polygonsB);
            List<Polygon2D> splitA, splitB;
            Polygon2D.BooleanOperationsObsolete.SplitIntersectingPolygons(polygonsA, polygonsB, out splitA, out splitB, tolerance);
            simplicesA = Polygon2D.BooleanOperationsObsolete.ExtractSimplices(splitA);
            simplicesB = Polygon2D.BooleanOperationsObsolete.ExtractSimplices(splitB);
            Polygon2D.BooleanOperationsObsolete.MarkCoincidentSimplices(simplicesA, simplicesB);
            foreach (Polygon2D.BooleanOperationsObsolete.Simplex simplex in simplicesA)
            {
                simplex.ClassifyForDifferenceA(originalB, tolerance);
            }
            foreach (Polygon2D.BooleanOperationsObsolete.Simplex simplex in simplicesB)
            {
                simplex.ClassifyForDifferenceB(originalA, tolerance);
            }
        }

        /// <summary>
        /// Same steps for exclusive or; here shared edges are dropped from both sets, and edges
        /// inside the other set stay but are reversed.
        /// </summary>
        internal static void ClassifyForXor(IList<Polygon2D> polygonsA, IList<Polygon2D> polygonsB, out List<Polygon2D.BooleanOperationsObsolete.Simplex> simplicesA, out List<Polygon2D.BooleanOperationsObsolete.Simplex> simplicesB, double tolerance)
        {
            List<Polygon2D.BooleanOperationsObsolete.Simplex> originalA = Polygon2D.BooleanOperationsObsolete.ExtractSimplices(polygonsA);
            List<Polygon2D.BooleanOperationsObsolete.Simplex> originalB = Polygon2D.BooleanOperationsObsolete.ExtractSimplices(polygonsB);
            List<Polygon2D> splitA, splitB;
            Polygon2D.BooleanOperationsObsolete.SplitIntersectingPolygons(polygonsA, polygonsB, out splitA, out splitB, tolerance);
            simplicesA = Polygon2D.BooleanOperationsObsolete.ExtractSimplices(splitA);
            simplicesB = Polygon2D.BooleanOperationsObsolete.ExtractSimplices(splitB);
            Polygon2D.BooleanOperationsObsolete.MarkCoincidentSimplices(simplicesA, simplicesB);
            foreach (Polygon2D.BooleanOperationsObsolete.Simplex simplex in simplicesA)
            {
                simplex.ClassifyForXorA(originalB, tolerance);
            }
            foreach (Polygon2D.BooleanOperationsObsolete.Simplex simplex in simplicesB)
            {
                simplex.ClassifyForXorB(originalA, tolerance);
            }
        }

        /// <summary>
        /// Splits every edge of A and B at the points where they meet and returns new polygons, one
        /// per input polygon and in the same order, with those points inserted as vertices. The
        /// inputs are not modified. Every pair of edges, one from A and one from B, is tested, so
        /// the cost is the product of the two edge counts.
        /// </summary>
        internal static void SplitIntersectingPolygons(IList<Polygon2D> polygonsA, IList<Polygon2D> polygonsB, out List<Polygon2D> splitA, out List<Polygon2D> splitB, double tolerance)
        {
            List<List<Polygon2D.BooleanOperationsObsolete.SplitSegment>> segmentsA = new List<List<Polygon2D.BooleanOperationsObsolete.SplitSegment>>(polygonsA.Count);
            foreach (Polygon2D polygon in polygonsA)
            {
                List<Polygon2D.BooleanOperationsObsolete.SplitSegment> segments = new List<Polygon2D.BooleanOperationsObsolete.SplitSegment>();
                Polygon2D.BooleanOperationsObsolete.BuildSegments(polygon, segments);
                segmentsA.Add(segments);
            }
            List<List<Polygon2D.BooleanOperationsObsolete.SplitSegment>> segmentsB = new List<List<Polygon2D.BooleanOperationsObsolete.SplitSegment>>(polygonsB.Count);
            foreach (Polygon2D polygon in polygonsB)
            {
                List<Polygon2D.BooleanOperationsObsolete.SplitSegment> segments = new List<Polygon2D.BooleanOperationsObsolete.SplitSegment>();
                Polygon2D.BooleanOperationsObsolete.BuildSegments(polygon, segments);
                segmentsB.Add(segments);
            }
            foreach (List<Polygon2D.BooleanOperationsObsolete.SplitSegment> segmentListA in segmentsA)
            {
                foreach (Polygon2D.BooleanOperationsObsolete.SplitSegment segmentA in segmentListA)
                {
                    Segment2D lineA = segmentA.Segment;
                    foreach (List<Polygon2D.BooleanOperationsObsolete.SplitSegment> segmentListB in segmentsB)
                    {
                        foreach (Polygon2D.BooleanOperationsObsolete.SplitSegment segmentB in segmentListB)
                        {
                            Segment2D lineB = segmentB.Segment;
                            double[] parametersA, parametersB;
                            // Pairs that don't meet within tolerance are skipped; otherwise
                            // parametersA and parametersB are read pairwise by index, each pair
                            // one meeting point given as a fraction along lineA and along lineB.
                            if (!Segment2D.GetIntersectionParameters(lineA, lineB, out parametersA, out parametersB, tolerance)) { continue; }
                            Vector2D deltaA = lineA.GetDelta();
                            for (int k = 0; k < parametersA.Length; k++)
                            {
                                double parameterA = parametersA[k];
                                double parameterB = parametersB[k];
                                Point2D splitPoint = Point2D.Zero;
                                bool hasSplitPoint = false;
                                // A parameter within tolerance of 0 or 1 is snapped to the exact
                                // endpoint, so a meeting at a vertex reuses that vertex's value
                                // instead of a recomputed near copy.
                                if (MathUtil.AreApproxEqual(parameterA, 0d, tolerance))
                                {
                                    parameterA = 0d;
                                    splitPoint = lineA.Start;
                                    hasSplitPoint = true;
                                }
                                else if (MathUtil.AreApproxEqual(parameterA, 1d, tolerance))
                                {
                                    parameterA = 1d;
                                    splitPoint = lineA.End;
                                    hasSplitPoint = true;
                                }
                                // B's snap runs after A's and overwrites splitPoint, so when both
                                // are near an endpoint B's vertex wins; either way A and B receive
                                // the same value.
                                if (MathUtil.AreApproxEqual(parameterB, 0d, tolerance))
                                {
                                    parameterB = 0d;
                                    hasSplitPoint = true;
                                    splitPoint = lineB.Start;
                                }
                                else if (MathUtil.AreApproxEqual(parameterB, 1d, tolerance))
                                {
                                    parameterB = 1d;
                                    splitPoint = lineB.End;
                                    hasSplitPoint = true;
                                }
                                // Only a meeting inside both edges gets a computed point, from the
                                // unsnapped parameter. Example: lineA (0,0)-(4,0) at parameter
                                // 0.25 gives (1,0).
                                if (!hasSplitPoint) { splitPoint = lineA.Start + (deltaA * parametersA[k]); }
                                // The same point goes into both edges, which is what lets
                                // MarkCoincidentSimplices compare with exact equality later.
                                segmentA.AddSplitPoint(parameterA, splitPoint);
                                segmentB.AddSplitPoint(parameterB, splitPoint);
                            }
                        }
                    }
                }
            }
            splitA = new List<Polygon2D>();
            foreach (List<Polygon2D.BooleanOperationsObsolete.SplitSegment> segments in segmentsA)
            {
                Polygon2D polygon = new Polygon2D();
                splitA.Add(polygon);
                // Each segment appends only its start and its split points, the next segment
                // supplying its end; the last segment ends at the first vertex.
                foreach (Polygon2D.BooleanOperationsObsolete.SplitSegment segment in segments) { segment.AppendTo(polygon); }
                // A split at parameter 1 on the last edge repeats the first vertex at the end;
                // dropping it leaves the ring closed implicitly, like the input.
                if (polygon[0] == polygon[polygon.Count - 1] && polygon.Count > 1) { polygon.RemoveAt(polygon.Count - 1); }
            }
            splitB = new List<Polygon2D>();
            foreach (List<Polygon2D.BooleanOperationsObsolete.SplitSegment> segments in segmentsB)
            {
                Polygon2D polygon = new Polygon2D();
                splitB.Add(polygon);
                foreach (Polygon2D.BooleanOperationsObsolete.SplitSegment segment in segments) { segment.AppendTo(polygon); }
                // Same closing cleanup for the B ring.
                if (polygon[0] == polygon[polygon.Count - 1] && polygon.Count > 1) { polygon.RemoveAt(polygon.Count - 1); }
            }
        }

        /// <summary>
        /// Pairs a split point with its parameter along the edge. Ordering uses only that
        /// parameter, so two points at the same parameter compare equal and List.Sort may leave
        /// them in either order.
        /// </summary>
        internal struct ParametricPoint : IComparable<Polygon2D.BooleanOperationsObsolete.ParametricPoint>
        {
            private double distance;
            private Point2D point;

            internal ParametricPoint(double distance, Point2D point)
            {
                this.distance = distance;
                this.point = point;
            }

            internal double Distance { get { return distance; } }

            internal Point2D Point { get { return point; } }

            /// <summary>
            /// Uses only &lt; and &gt;, so a NaN parameter compares equal to everything.
            /// </summary>
            public int CompareTo(Polygon2D.BooleanOperationsObsolete.ParametricPoint other)
            {
                if (this.distance < other.distance) { return -1; }
                else if (this.distance > other.distance) { return 1; }
                return 0;
            }
        }

        /// <summary>
        /// Turns every polygon into one Simplex per vertex, edge j running from vertex j-1 to
        /// vertex j, with the first edge closing from the last vertex. Example: a triangle p0, p1,
        /// p2 gives p2→p0, p0→p1, p1→p2. Edges of all polygons go into one flat list.
        /// </summary>
        internal static List<Polygon2D.BooleanOperationsObsolete.Simplex> ExtractSimplices(IList<Polygon2D> polygons)
        {
            List<Polygon2D.BooleanOperationsObsolete.Simplex> simplices = new List<Polygon2D.BooleanOperationsObsolete.Simplex>();
            foreach (Polygon2D polygon in polygons)
            {
                int count = polygon.Count;
                Point2D previous = polygon[count - 1];
                for (int j = 0; j < count; j++)
                {
                    Point2D current = polygon[j];
                    Polygon2D.BooleanOperationsObsolete.Simplex simplex = new Polygon2D.BooleanOperationsObsolete.Simplex(previous, current);
                    simplices.Add(simplex);
                    previous = current;
                }
            }
            return simplices;
        }

        /// <summary>
        /// Appends the polygon's edges as SplitSegments in the same order and with the same
        /// wrap-around as ExtractSimplices, which keeps the vertices rebuilt by AppendTo in the
        /// input's order.
        /// </summary>
        internal static void BuildSegments(IList<Point2D> points, IList<Polygon2D.BooleanOperationsObsolete.SplitSegment> segments)
        {
            int count = points.Count;
            Point2D previous = points[count - 1];
            for (int k = 0; k < count; k++)
            {
                Point2D current = points[k];
                Segment2D segment = new Segment2D(previous, current);
                segments.Add(new Polygon2D.BooleanOperationsObsolete.SplitSegment(segment));
                previous = current;
            }
        }

        /// <summary>
        /// Compares every A edge with every B edge. Flags are only set, never cleared, so an edge
        /// matched by several others can carry both flags.
        /// </summary>
        internal static void MarkCoincidentSimplices(List<Polygon2D.BooleanOperationsObsolete.Simplex> simplicesA, List<Polygon2D.BooleanOperationsObsolete.Simplex> simplicesB)
        {
            foreach (Polygon2D.BooleanOperationsObsolete.Simplex simplexA in simplicesA)
            {
                foreach (Polygon2D.BooleanOperationsObsolete.Simplex simplexB in simplicesB)
                {
                    // Exact equality, not tolerance: this relies on the split step having given
                    // both sets identical point values. Same direction sets SharedSameWay on both edges,
                    // opposite direction sets SharedOtherWay.
                    if (simplexA.Segment.Start == simplexB.Segment.Start && simplexA.Segment.End == simplexB.Segment.End) { simplexB.SharedSameWay = true; simplexA.SharedSameWay = true; }
                    else if (simplexA.Segment.Start == simplexB.Segment.End && simplexA.Segment.End == simplexB.Segment.Start) { simplexA.SharedOtherWay = true; simplexB.SharedOtherWay = true; }
                }
            }
        }

        /// <summary>
        /// An edge of one operand, classified against the other operand's edges: whether it
        /// stays on the boundary of the result, and whether it runs backwards there.
        /// </summary>
        internal class Simplex
        {
            /// <summary>
            /// The edge from its start to its end; its direction decides which shared flag is set.
            /// </summary>
            internal Segment2D Segment;

            /// <summary>
            /// An edge of the other operand runs over this one the same way.
            /// </summary>
            internal bool SharedSameWay;

            /// <summary>
            /// An edge of the other operand runs over this one the other way.
            /// </summary>
            internal bool SharedOtherWay;

            /// <summary>
            /// Written by each ClassifyFor method; false until one of them runs.
            /// </summary>
            internal bool Kept;

            /// <summary>
            /// Only the difference B rule and the exclusive or rules set it; in union and
            /// intersection it stays false.
            /// </summary>
            internal bool Reversed;

            internal Simplex(Point2D start, Point2D end)
            {
                Segment = new Segment2D(start, end);
            }

            /// <summary>Union, an edge of A against B: kept outside B and once where both run the same way.</summary>
            internal void ClassifyForUnionA(List<Simplex> others, double tolerance)
            {
                // Classify runs first because it can set the shared flags that the next line
                // reads.
                bool inside = Classify(others, tolerance);
                // A same-way shared edge is kept from A and dropped from B, so it appears once; an
                // other-way shared edge is dropped from both.
                Kept = SharedSameWay || (!SharedOtherWay && !inside);
            }

            /// <summary>Union, an edge of B against A: kept outside A.</summary>
            internal void ClassifyForUnionB(List<Simplex> others, double tolerance)
            {
                bool inside = Classify(others, tolerance);
                Kept = !SharedSameWay && !SharedOtherWay && !inside;
            }

            /// <summary>Intersection, an edge of A against B: kept inside B and once where both run the same way.</summary>
            internal void ClassifyForIntersectionA(List<Simplex> others, double tolerance)
            {
                bool inside = Classify(others, tolerance);
                // The union rule with inside in place of outside.
                Kept = SharedSameWay || (!SharedOtherWay && inside);
            }

            /// <summary>Intersection, an edge of B against A: kept inside A.</summary>
            internal void ClassifyForIntersectionB(List<Simplex> others, double tolerance)
            {
                bool inside = Classify(others, tolerance);
                Kept = !SharedSameWay && !SharedOtherWay && inside;
            }

            /// <summary>Difference A - B, an edge of A: kept outside B and where B lies across it.</summary>
            internal void ClassifyForDifferenceA(List<Simplex> others, double tolerance)
            {
                bool inside = Classify(others, tolerance);
                // The reverse of the union rule for shared edges: an other-way shared edge is
                // kept, a same-way one dropped.
                Kept = SharedOtherWay || (!SharedSameWay && !inside);
            }

            /// <summary>Difference A - B, an edge of B: kept inside A, backwards.</summary>
            internal void ClassifyForDifferenceB(List<Simplex> others, double tolerance)
            {
                bool inside = Classify(others, tolerance);
                Kept = !SharedSameWay && !SharedOtherWay && inside;
                // Set unconditionally, so B edges that are not kept carry it too.
                Reversed = true;
            }

            /// <summary>Exclusive or, an edge of A against B: kept unless shared, backwards inside B.</summary>
            internal void ClassifyForXorA(List<Simplex> others, double tolerance)
            {
                bool inside = Classify(others, tolerance);
                Kept = !SharedSameWay && !SharedOtherWay;
                // Kept edges inside the other set come back reversed; the shared flags don't
                // affect Reversed.
                Reversed = inside;
            }

            /// <summary>Exclusive or, an edge of B against A: kept unless shared, backwards inside A.</summary>
            internal void ClassifyForXorB(List<Simplex> others, double tolerance)
            {
                // The rule is the same for both sides, so B's edges reuse A's logic against A's
                // edges.
                ClassifyForXorA(others, tolerance);
            }

            /// <summary>
            /// Whether the edge's middle lies inside the other operand (even-odd rule over its
            /// edges). A middle within tolerance of an edge of the other operand marks the edges
            /// as shared, the same way or the other way, as their directions tell.
            /// </summary>
            private bool Classify(List<Simplex> others, double tolerance)
            {
                // After splitting, an edge meets the other set's edges only at its ends or along
                // an overlap, so its midpoint stands for the whole edge.
                Point2D middle = Segment.Start + 0.5 * Segment.GetDelta();
                bool inside = false;
                foreach (Simplex other in others)
                {
                    Point2D a = other.Segment.Start;
                    Point2D b = other.Segment.End;
                    Vector2D delta = b - a;
                    double lengthSquared = Vector2D.DotProduct(delta, delta);
                    // The projection test runs only while no shared flag is set, and zero-length
                    // edges are skipped, which avoids dividing by zero.
                    if (!SharedSameWay && !SharedOtherWay && lengthSquared > 0)
                    {
                        // t is the projection of the middle onto the other edge, clamped to the
                        // edge. Example: edge (0,0)-(2,0) with middle (1,0), other edge
                        // (3,0)-(0,0): delta (-3,0), t = 6/9, nearest point (1,0), a match; the
                        // dot product of (2,0) with (-3,0) is -6, so SharedOtherWay is set.
                        double t = System.Math.Max(0, System.Math.Min(1, Vector2D.DotProduct(middle - a, delta) / lengthSquared));
                        if (Point2D.AreApproxEqual(middle, a + t * delta, tolerance))
                        {
                            // A zero dot product, for perpendicular edges, also counts as the
                            // other way.
                            if (Vector2D.DotProduct(Segment.GetDelta(), delta) > 0)
                                SharedSameWay = true;
                            else
                                SharedOtherWay = true;
                        }
                    }
                    // Even-odd ray cast towards +X. An edge counts when it straddles the middle's
                    // Y, with exactly one end strictly above it, which excludes horizontal edges
                    // and so avoids dividing by zero; its crossing X must lie right of the middle.
                    // Example: middle (1,1), edge (2,0)-(2,3): the crossing X is 2, so inside
                    // toggles.
                    if ((a.Y > middle.Y) != (b.Y > middle.Y) &&
                        middle.X < a.X + (middle.Y - a.Y) * (b.X - a.X) / (b.Y - a.Y))
                    {
                        inside = !inside;
                    }
                }
                return inside;
            }
        }

        /// <summary>
        /// An edge of a polygon that collects the points where edges of the other operand cross
        /// it, to be split there.
        /// </summary>
        internal class SplitSegment
        {
            /// <summary>
            /// The original edge; it is never shortened, only its list of split points grows.
            /// </summary>
            internal Segment2D Segment;

            /// <summary>
            /// Allocated on the first AddSplitPoint, so an edge nothing meets carries no list.
            /// </summary>
            private List<Polygon2D.BooleanOperationsObsolete.ParametricPoint> splitPoints;

            internal SplitSegment(Segment2D segment)
            {
                Segment = segment;
            }

            /// <summary>
            /// Adds a split point at the parameter along the edge (0 at its start, 1 at its end).
            /// </summary>
            internal void AddSplitPoint(double parameter, Point2D point)
            {
                if (splitPoints == null)
                    splitPoints = new List<Polygon2D.BooleanOperationsObsolete.ParametricPoint>();
                // Duplicate points are stored as well; AddPoint drops them when they are adjacent
                // after sorting.
                splitPoints.Add(new Polygon2D.BooleanOperationsObsolete.ParametricPoint(parameter, point));
            }

            /// <summary>
            /// Appends the edge's start and its split points in order along it to the polygon,
            /// leaving out a point equal to the one before it.
            /// </summary>
            internal void AppendTo(Polygon2D polygon)
            {
                // A split at parameter 0 equals this start and is dropped by AddPoint.
                AddPoint(polygon, Segment.Start);
                if (splitPoints != null)
                {
                    // Sorting by parameter orders the points from start to end; Sort reorders the
                    // stored list in place.
                    splitPoints.Sort();
                    foreach (Polygon2D.BooleanOperationsObsolete.ParametricPoint splitPoint in splitPoints)
                        AddPoint(polygon, splitPoint.Point);
                }
            }

            private static void AddPoint(Polygon2D polygon, Point2D point)
            {
                // Compares only with the last point added, by exact equality, so equal points that
                // aren't adjacent both stay.
                if (polygon.Count == 0 || polygon[polygon.Count - 1] != point)
                    polygon.Add(point);
            }
        }
    }
}
