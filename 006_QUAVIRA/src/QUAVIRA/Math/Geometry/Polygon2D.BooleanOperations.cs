/*
 * Turns Polygon2D outlines into a graph of shared Points and directed Segments and walks that
 * graph to trace result rings for the boolean operations. BuildRegion and CloneRegion fill a
 * Region with Polygons of Segments whose end Points come from a Context, then give each segment's
 * start Point a Vertex pairing the segment with the one before it. Once those vertices exist, a
 * Point can choose the next edge by angle, so tracing can leave any point along a neighbouring
 * segment. Tracing relies on the shared Processed flag of segments: the lookup methods skip
 * flagged segments, and tracing sets the flag so a segment is not taken twice.
 */
using System;
using System.Collections.Generic;

namespace QUAVIRA.Math.Geometry;

public partial class Polygon2D : List<Point2D>, IShape2D
{
    public partial class BooleanOperations
    {
        /// <summary>
        /// A graph node at one position; its vertices record every incoming and outgoing segment
        /// pair that meets here, from any polygon that shares the point.
        /// </summary>
        [Serializable]
        public class Point
        {
            public Point()
            {
            }
            public Point(Point2D position)
            {
                this.position = position;
            }
            #region Public Properties
            public Point2D Position
            {
                get { return position; }
                set { position = value; }
            }

            /// <summary>
            /// Returns the live list, so callers that change it change this point's adjacency.
            /// </summary>
            public List<Vertex> Vertices
            {
                get { return vertices; }
            }
            #endregion Public Properties
            #region Public Methods
            public void AddVertex(Vertex vertex)
            {
                vertices.Add(vertex);
            }

            /// <summary>
            /// BinarySearch only gives a correct slot if the list is already ordered by out-segment
            /// angle; a negative result is the complement of the insertion index, and on an equal
            /// angle the new vertex goes in front of the match found.
            /// </summary>
            public void AddVertexSorted(Vertex vertex)
            {
                int index = vertices.BinarySearch(vertex, Vertex.OutSegmentAngleComparer.Instance);
                if (index < 0)
                    vertices.Insert(~index, vertex);
                else
                    vertices.Insert(index, vertex);
            }

            public void RemoveVerticesWithInSegment(Segment inSegment)
            {
                // Walking backwards keeps RemoveAt from shifting entries that are still to be
                // checked, so every match is removed.
                for (int i = vertices.Count - 1; i >= 0; i--)
                    if (vertices[i].InSegment == inSegment)
                        vertices.RemoveAt(i);
            }

            public void RemoveVerticesWithOutSegment(Segment outSegment)
            {
                for (int i = vertices.Count - 1; i >= 0; i--)
                    if (vertices[i].OutSegment == outSegment)
                        vertices.RemoveAt(i);
            }

            /// <summary>
            /// Chooses the outgoing segment to follow after arriving along segment: it prefers the
            /// first unprocessed, included out-segment, scanning from the end of the list, whose
            /// angle is below the reversed arrival angle, then falls back to any unprocessed,
            /// included one.
            /// </summary>
            public Segment GetNextUnprocessedSegment(Segment segment,
                Func<Segment, bool> includeSegment)
            {
                // The arrival direction is turned round and wrapped: an arrival angle of 0 gives
                // PI, which stays as it is, while PI/2 gives 3PI/2, which becomes -PI/2.
                double angle = segment.Angle + System.Math.PI;
                if (angle > System.Math.PI)
                    angle -= 2.0 * System.Math.PI;
                Segment res = null;
                // Scanning from the end finds the largest qualifying angle only when the vertices
                // are in ascending angle order, as AddVertexSorted keeps them.
                for (int i = vertices.Count - 1; i >= 0; i--)
                {
                    Vertex vertex = vertices[i];
                    if (!vertex.OutSegment.Processed &&
                        vertex.OutSegment.Angle < angle &&
                        includeSegment(vertex.OutSegment))
                    {
                        res = vertex.OutSegment;
                        break;
                    }
                }
                // No candidate lies below the reversed angle, so the search wraps round and
                // accepts any unprocessed, included out-segment.
                if (res == null)
                {
                    for (int i = vertices.Count - 1; i >= 0; i--)
                    {
                        Vertex vertex = vertices[i];
                        if (!vertex.OutSegment.Processed &&
                            includeSegment(vertex.OutSegment))
                        {
                            res = vertex.OutSegment;
                            break;
                        }
                    }
                    // Callers such as TracePolygons rely on a next segment existing at every point
                    // they reach.
                    if (res == null)
                        throw new Exception("Internal error.");
                }

                return res;
            }

            /// <summary>
            /// Like GetNextUnprocessedSegment, but incoming segments can also be followed
            /// backwards, and the result is the candidate that ranks highest under
            /// Vector2D.CompareAngles; it returns null when nothing fits and marks the chosen
            /// source segment Processed.
            /// </summary>
            public Segment GetNextUnprocessedSegmentBiDirectional(
                Segment segment, Segment segmentSource,
                Func<Segment, bool> includeSegment,
                out Segment resultSource)
            {
                resultSource = null;
                Segment res = null;
                Vector2D direction = Vector2D.Zero;

                // Candidates are ranked against the reversed arrival direction, which is the
                // direction pointing back along the segment just walked.
                Vector2D segmentDirection = -segment.Direction;
                for (int i = vertices.Count - 1; i >= 0; i--)
                {
                    Vertex vertex = vertices[i];
                    if (!vertex.OutSegment.Processed &&
                        vertex.OutSegment != segmentSource &&
                        Vector2D.CompareAngles(vertex.OutSegment.Direction, segmentDirection) < 0 &&
                        includeSegment(vertex.OutSegment) &&
                        (res == null ||
                        Vector2D.CompareAngles(vertex.OutSegment.Direction, direction) > 0))
                    {
                        resultSource = vertex.OutSegment;
                        res = vertex.OutSegment;
                        direction = vertex.OutSegment.Direction;
                    }
                    // An incoming segment is walked against its own direction, so its direction is
                    // negated for ranking, the returned segment is its opposite in segmentSource's
                    // polygon, and resultSource keeps the incoming segment itself.
                    if (!vertex.InSegment.Processed &&
                        vertex.InSegment != segmentSource &&
                        Vector2D.CompareAngles(-vertex.InSegment.Direction, segmentDirection) < 0 &&
                        includeSegment(vertex.InSegment) &&
                        (res == null ||
                        Vector2D.CompareAngles(-vertex.InSegment.Direction, direction) > 0))
                    {
                        resultSource = vertex.InSegment;
                        res = vertex.InSegment.GetOpposite(segmentSource.Polygon);
                        direction = -vertex.InSegment.Direction;
                    }
                }
                // Second pass: no candidate ranked below the reversed arrival direction, so any
                // unprocessed, included segment may win, still taking the highest-ranked one.
                if (res == null)
                {
                    for (int i = vertices.Count - 1; i >= 0; i--)
                    {
                        Vertex vertex = vertices[i];
                        if (!vertex.OutSegment.Processed &&
                            vertex.OutSegment != segmentSource &&
                            includeSegment(vertex.OutSegment) &&
                            (res == null ||
                            Vector2D.CompareAngles(vertex.OutSegment.Direction, direction) > 0))
                        {
                            resultSource = vertex.OutSegment;
                            res = vertex.OutSegment;
                            direction = vertex.OutSegment.Direction;
                        }
                        if (!vertex.InSegment.Processed &&
                            vertex.InSegment != segmentSource &&
                            includeSegment(vertex.InSegment) &&
                            (res == null ||
                            Vector2D.CompareAngles(-vertex.InSegment.Direction, direction) > 0))
                        {
                            resultSource = vertex.InSegment;
                            res = vertex.InSegment.GetOpposite(segmentSource.Polygon);
                            direction = -vertex.InSegment.Direction;
                        }
                    }
                }
                // Last resort: the first unprocessed, included segment that ConnectedToSegment
                // links to segmentSource, scanning from the end, without any angle ranking.
                if (res == null)
                {
                    for (int i = vertices.Count - 1; i >= 0; i--)
                    {
                        Vertex vertex = vertices[i];
                        if (!vertex.OutSegment.Processed &&
                            vertex.OutSegment != segmentSource &&
                            vertex.OutSegment.ConnectedToSegment(segmentSource) &&
                            includeSegment(vertex.OutSegment))
                        {
                            if (res == null)
                            {
                                resultSource = vertex.OutSegment;
                                res = vertex.OutSegment;
                                direction = vertex.OutSegment.Direction;
                            }
                        }
                        if (!vertex.InSegment.Processed &&
                            vertex.InSegment != segmentSource &&
                            vertex.InSegment.ConnectedToSegment(segmentSource) &&
                            includeSegment(vertex.InSegment))
                        {
                            if (res == null)
                            {
                                resultSource = vertex.InSegment;
                                res = vertex.InSegment.GetOpposite(segmentSource.Polygon);
                                direction = -vertex.InSegment.Direction;
                            }
                        }
                    }
                }
                // The source segment is flagged rather than the opposite that is returned, so it
                // cannot be picked again from this or any other point.
                if (resultSource != null)
                    resultSource.Processed = true;

                return res;
            }
            #endregion Public Methods
            #region Public Overrides
            public override string ToString()
            {
                return String.Format("Position: {0}, Vertices: {1}", position, vertices.Count);
            }
            #endregion Public Overrides
            #region Fields
            private Point2D position;
            private List<Vertex> vertices = new List<Vertex>();
            #endregion Fields
        }

        /// <summary>
        /// One corner of a ring: the segment arriving at a point and the segment leaving it.
        /// </summary>
        [Serializable]
        public class Vertex
        {
            #region Construction
            public Vertex(Segment inSegment, Segment outSegment)
            {
                this.inSegment = inSegment;
                this.outSegment = outSegment;
            }
            #endregion Construction
            #region Public Methods
            /// <summary>
            /// Tells whether segment, which must start where inSegment ends, leaves into the wedge
            /// between the reversed in-segment and the out-segment, with both boundaries counted as
            /// inside.
            /// </summary>
            public bool IsInside(Segment segment)
            {
                if (segment.Start != inSegment.End)
                    throw new ArgumentException();
                // Arriving heading east (angle 0) gives inAngle PI; if the out-segment heads
                // north, outAngle is PI/2.
                double inAngle = MathUtil.NormalizeAngleTwoPi(inSegment.Angle + System.Math.PI);

                double outAngle = MathUtil.NormalizeAngleTwoPi(outSegment.Angle);
                // outAngle above inAngle means the wedge runs through angle zero, so it is the
                // union of two ranges and not one interval.
                if (outAngle > inAngle)
                {
                    double segmentAngle = MathUtil.NormalizeAngleTwoPi(segment.Angle);
                    return segmentAngle <= inAngle || segmentAngle >= outAngle;
                }
                else
                {
                    // In the example, outAngle PI/2 is not above inAngle PI, so a segment at 3PI/4
                    // counts as inside and one at 0 does not.
                    double segmentAngle = MathUtil.NormalizeAngleTwoPi(segment.Angle);
                    return segmentAngle <= inAngle && segmentAngle >= outAngle;
                }
            }
            #endregion Public Methods
            #region Public Properties
            public Segment InSegment
            {
                get { return inSegment; }
                set { inSegment = value; }
            }

            public Segment OutSegment
            {
                get { return outSegment; }
                set { outSegment = value; }
            }

            /// <summary>
            /// The vertex's point is taken from the in-segment's end, so it follows that segment
            /// when MergePoint moves it.
            /// </summary>
            public Point Point
            {
                get { return inSegment.End; }
            }

            public Region Region
            {
                get { return inSegment.Region; }
            }
            #endregion Public Properties
            #region Public Overrides
            public override string ToString()
            {
                return String.Format("Position: {0}, Vertices: {1}",
                    this.Point.Position, this.Point.Vertices.Count);
            }
            #endregion Public Overrides
            #region Nested Types
            /// <summary>
            /// Orders vertices by the raw Angle of their out-segments, as AddVertexSorted and the
            /// end-first scans in Point expect; equal angles compare as 0.
            /// </summary>
            public class OutSegmentAngleComparer : IComparer<Vertex>
            {
                #region Private Construction
                private OutSegmentAngleComparer()
                {
                }
                #endregion Private Construction
                #region IComparer<Vertex> Members
                public int Compare(Vertex x, Vertex y)
                {
                    double xangle = x.outSegment.Angle;
                    double yangle = y.outSegment.Angle;
                    if (xangle < yangle)
                        return -1;
                    else if (xangle > yangle)
                        return 1;
                    return 0;
                }
                #endregion
                #region Instance
                /// <summary>
                /// A single shared instance; the private constructor stops any other from being
                /// created.
                /// </summary>
                public static readonly OutSegmentAngleComparer Instance =
                    new OutSegmentAngleComparer();
                #endregion
            }
            #endregion Nested Types
            #region Fields
            private Segment inSegment;
            private Segment outSegment;
            #endregion Fields
        }
        /// <summary>
        /// A closed ring of segments of a region, each ending where the next starts.
        /// </summary>
        [Serializable]
        public class Polygon : List<Segment>
        {
            public Polygon(Region region)
            {
                this.region = region;
            }

            public Region Region
            {
                get { return region; }
            }

            /// <summary>
            /// Adds the edges of the source polygon in its order, the last one closing the ring,
            /// between the points that the context holds for its vertices.
            /// </summary>
            public void Add(Context context, Polygon2D source)
            {
                // An empty source throws at source[0].
                Point pointStart = context.AddPoint(source[0]);
                // The loop runs up to Count inclusive so that i % Count wraps to 0: four points
                // give segments 0-1, 1-2, 2-3 and 3-0.
                for (int i = 1; i <= source.Count; i++)
                {
                    Point pointEnd = context.AddPoint(source[i % source.Count]);
                    Add(new Segment(this, pointStart, pointEnd));
                    pointStart = pointEnd;
                }
            }

            private Region region;
        }

        #region Utilities
        /// <summary>
        /// The partner segment is taken from the vertices at s1's start point, so it need not
        /// belong to the same polygon as s1.
        /// </summary>
        static void RemoveMarkedSegments(Region region)
        {
            // Each segment looks for another incoming segment at its start point that begins at
            // its own end point. Such a pair runs A to B and B to A, so both are marked Removed.
            // Every such pair in each polygon is marked. A segment that is already marked is
            // skipped, so it cannot be paired a second time.
            foreach (var p1 in region)
                foreach (var s1 in p1)
                {
                    if (s1.State == SegmentState.Removed)
                        continue;
                    foreach (var v in s1.Start.Vertices)
                        if (v.InSegment != s1 &&
                            v.InSegment.State != SegmentState.Removed &&
                            v.InSegment.Start == s1.End)
                        {
                            s1.State = SegmentState.Removed;
                            v.InSegment.State = SegmentState.Removed;
                            break;
                        }
                }
            // Deletion waits until every pair is marked, because removing from a list that foreach
            // is enumerating would throw; going backwards keeps the remaining indices valid.
            foreach (var p1 in region)
                for (int i = p1.Count - 1; i >= 0; i--)
                    if (p1[i].State == SegmentState.Removed)
                        p1.RemoveAt(i);
        }

        /// <summary>
        /// Follows one ring from segment into result, taking each next edge from the current end
        /// point; count is a shared budget of segments still to be visited, and the ref lets the
        /// caller see how much remains.
        /// </summary>
        private static void TracePolygons(Segment segment,
            Region result,
            Func<Segment, bool> includeSegment,
            ref int count)
        {
            Segment segmentCurrent = segment;
            Polygon polygon = null;
            Segment segmentFirst = null;
            while (count > 0)
            {
                // The segment is flagged and counted before the include test, so an excluded
                // segment also uses up budget and will not be chosen again.
                segmentCurrent.Processed = true;
                --count;
                bool include = includeSegment(segmentCurrent);
                // An excluded first segment ends the walk before any polygon is created, so result
                // gains nothing.
                if (!include)
                    break;
                // The ring's polygon is created only when the first included segment is found.
                if (segmentFirst == null)
                {
                    segmentFirst = segmentCurrent;
                    polygon = new Polygon(result);
                    result.Add(polygon);
                }
                polygon.Add(segmentCurrent);
                // The ring is complete when the walk arrives back at the start of its first
                // segment.
                if (segmentCurrent.End == segmentFirst.Start)
                    break;
                // This throws when the end point has no unprocessed, included out-segment, rather
                // than leaving a ring open.
                segmentCurrent = segmentCurrent.End.GetNextUnprocessedSegment(
                    segmentCurrent, includeSegment);
            }
        }

        /// <summary>
        /// Copies a region by letting each source segment add its own segments to a new polygon,
        /// then rebuilds the vertices so the copy's points know their edges in angle order.
        /// </summary>
        private static Region CloneRegion(Region source)
        {
            Region result = new Region(source.Reversed);
            foreach (var p in source)
            {
                Polygon polygon = new Polygon(result);
                result.Add(polygon);
                foreach (Segment segment in p)
                    segment.AddSegments(polygon);
                // Starting from the last segment makes the first vertex join the end of the ring
                // to its start; it requires the polygon to have at least one segment.
                Segment lastSegment = polygon[polygon.Count - 1];
                foreach (Segment s in polygon)
                {
                    s.Start.AddVertexSorted(new Vertex(lastSegment, s));
                    lastSegment = s;
                }
            }
            return result;
        }

        /// <summary>
        /// Moves every vertex of pointStart to pointEnd, repointing the segments that met at
        /// pointStart, and drops pointStart from the context by its position.
        /// </summary>
        static void MergePoint(Context context, Point pointStart, Point pointEnd)
        {
            for (int i = 0; i < pointStart.Vertices.Count; i++)
            {
                Vertex vertex = pointStart.Vertices[i];
                // Only vertices whose in-segment ends at pointStart have both of their segments
                // redirected to pointEnd.
                if (vertex.InSegment.End == pointStart)
                {
                    vertex.InSegment.End = pointEnd;
                    vertex.OutSegment.Start = pointEnd;
                }
                // AddVertex appends without sorting, so pointEnd's list may no longer be in angle
                // order afterwards.
                pointEnd.AddVertex(vertex);
            }
            context.RemovePoint(pointStart.Position);
        }

        /// <summary>
        /// Builds one Polygon per non-empty source, choosing the segment type and direction from
        /// reversed, then links consecutive segments with vertices at their shared points.
        /// </summary>
        static Region BuildRegion(IList<Polygon2D> polygons, Context context, bool reversed)
        {
            Region result = new Region(reversed);
            foreach (Polygon2D source in polygons)
            {
                // Empty sources are skipped, because building vertices below indexes the last
                // segment.
                if (source.Count > 0)
                {
                    Polygon2D.BooleanOperations.Polygon target = new Polygon2D.BooleanOperations.Polygon(result);
                    result.Add(target);

                    // A reversed region gets its rings in the opposite order, made of
                    // SegmentWithIntersections.
                    if (reversed)
                        AddIntersectedSegments(source, target, context);
                    else
                        AddPolygon(source, target, context);
                    // Vertices are appended unsorted here, unlike in CloneRegion.
                    Segment lastSegment = target[target.Count - 1];
                    foreach (Segment segment in target)
                    {
                        segment.Start.AddVertex(new Vertex(lastSegment, segment));
                        lastSegment = segment;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Builds the ring backwards from the first point: for A, B, C it makes A-C, C-B and B-A,
        /// one segment per source point.
        /// </summary>
        static void AddIntersectedSegments(Polygon2D polygonSource, Polygon2D.BooleanOperations.Polygon polygonTarget, Context context)
        {
            Point2D p1 = polygonSource[0];
            Point pointStart = context.AddPoint(p1);
            // The loop ends at index 0, which closes the ring back at the start point.
            for (int i = polygonSource.Count - 1; i >= 0; i--)
            {
                Point2D p2 = polygonSource[i];
                Point pointEnd = context.AddPoint(p2);

                Segment segment = new SegmentWithIntersections(polygonTarget,
                    pointStart, pointEnd);

                polygonTarget.Add(segment);

                pointStart = pointEnd;
            }
        }

        /// <summary>
        /// Keeps the source's own point order, closing the ring from the last point back to the
        /// first.
        /// </summary>
        static void AddPolygon(Polygon2D polygonSource, Polygon2D.BooleanOperations.Polygon polygonTarget, Context context)
        {
            polygonTarget.Add(context, polygonSource);
        }
        #endregion Utilities

    }
}
