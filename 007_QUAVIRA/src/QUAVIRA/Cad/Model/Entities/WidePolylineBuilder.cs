/*
 * Turns a chain of 2D vertices into drawable geometry. Each vertex has a position, a bulge and
 * optional start and end widths, and each segment is either straight or a circular arc given by
 * the bulge. The polyline builders produce point lists. Wide points carry widths and normals,
 * narrow points carry only positions, and normal points carry only normals; arcs are approximated
 * by chords whose count comes from the graphics config. The path builders emit Path4D data with
 * exact arcs, rational quadratic pieces or fitted splines. WidePolylinePathWriter carries the last
 * widened segment from one call to the next so that consecutive straight wide segments meet at
 * mitred corners and each outline is closed. A vertex width of exactly zero always falls back to
 * the default width supplied by the caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Model.Entities
{
    using Math = System.Math;

    /// <summary>
    /// Builds drawable polylines and outline paths from 2D vertices whose segments are straight
    /// lines or bulged arcs, optionally with start and end widths.
    /// </summary>
    class WidePolylineBuilder
    {
        /// <summary>
        /// Full turn in radians. It is added to an end angle that lies before its start angle, and
        /// it is the span divided by the configured arc segment count to get the chord step.
        /// </summary>
        private const double TwoPi = 2.0 * Math.PI;

        /// <summary>
        /// Every empty input to the path builders returns this one shared instance, which has no
        /// segment types at all.
        /// </summary>
        private static Path4D emptyPath = new Path4D { SegmentTypes = new PathSegmentType[0] };

        /// <summary>
        /// Start width used for any vertex whose own StartWidth is exactly zero, so a vertex cannot
        /// ask for zero width while this default is non-zero.
        /// </summary>
        private double startWidth;

        /// <summary>
        /// End width used for any vertex whose own EndWidth is exactly zero, with the same fallback
        /// rule as the start width.
        /// </summary>
        private double endWidth;

        /// <summary>
        /// Initializes an instance of the <see cref="WidePolylineBuilder"/> class.
        /// </summary>
        /// <param name="startWidth">The start width used for vertices that have no start width
        /// of their own.</param>
        /// <param name="endWidth">The end width used for vertices that have no end width of
        /// their own.</param>
        public WidePolylineBuilder(double startWidth, double endWidth)
        {
            this.startWidth = startWidth;
            this.endWidth = endWidth;
        }

        #region Point2D2WN conversions

        /// <summary>
        /// Walks consecutive vertex pairs. Each segment adds its start point, plus chord points for
        /// an arc, but never its end point, because the next segment supplies that. For vertices A,
        /// B, C with zero bulges, the open result is A, B, then C appended at the end; the closed
        /// result is A, B, C, where the closing segment C to A adds only C. An empty collection
        /// yields an empty, open polyline.
        /// </summary>
        internal Polyline2D2WN CreatePolyline(
            IVertex2DCollection vertices,
            GraphicsConfig graphicsConfig,
            bool closed)
        {
            int count = vertices.Count;

            if (count == 0)
            {
                return new Polyline2D2WN(0);
            }

            IVertex2D previousVertex = vertices.GetIVertex2D(0);

            var currentPolyline = new Polyline2D2WN(count, closed);

            for (int j = 1; j < count; j++)
            {
                IVertex2D currentVertex = vertices.GetIVertex2D(j);
                ProcessSegment(graphicsConfig, currentPolyline, previousVertex, currentVertex);
                previousVertex = currentVertex;
            }

            // A closed polyline does not repeat vertex 0. The closing segment adds only the last
            // vertex and any arc points up to vertex 0.
            if (closed)
            {
                ProcessSegment(
                    graphicsConfig,
                    currentPolyline,
                    previousVertex,
                    vertices.GetIVertex2D(0));
            }
            else
            {
                // The final point of an open polyline has no following segment, so it gets widths
                // here but no normals are assigned to it.
                double startWidth = previousVertex.StartWidth == 0 ? this.startWidth : previousVertex.StartWidth;
                double endWidth = previousVertex.EndWidth == 0 ? this.endWidth : previousVertex.EndWidth;
                var point = new Point2D2WN(previousVertex.Position, startWidth, endWidth);
                currentPolyline.Add(point);
            }

            return currentPolyline;
        }

        /// <summary>
        /// Builds either one wide polyline or one polyline per segment, depending on hasWidth.
        /// Without width, each non-degenerate segment becomes its own open two-point list, for
        /// example A–B and B–C from vertices A, B, C; a closed input adds a third piece C–A. With
        /// width, all segments go into one polyline exactly as in CreatePolyline. Empty input
        /// returns a one-element array holding an empty polyline.
        /// </summary>
        internal IList<Polyline2D2WN> CreatePolylines(
            IVertex2DCollection vertices,
            GraphicsConfig graphicsConfig,
            bool closed,
            bool hasWidth)
        {
            int count = vertices.Count;

            if (count == 0)
            {
                return new Polyline2D2WN[] { new Polyline2D2WN(0) };
            }

            IVertex2D previousVertex = vertices.GetIVertex2D(0);

            var polylines = new List<Polyline2D2WN>();

            Polyline2D2WN currentPolyline = null;

            for (int j = 1; j < count; j++)
            {
                IVertex2D currentVertex = vertices.GetIVertex2D(j);

                // Without width, every segment opens a fresh polyline, so the pieces never share
                // point objects. With width, only the first segment creates the polyline and later
                // segments append to it.
                if (currentPolyline == null || !hasWidth)
                {
                    // The closed flag is set only on a wide polyline. The separate pieces produced
                    // without width are always open.
                    currentPolyline = new Polyline2D2WN(count, closed & hasWidth);
                    polylines.Add(currentPolyline);
                }

                ProcessSegment(
                    graphicsConfig,
                    currentPolyline,
                    previousVertex,
                    currentVertex);

                // A separate piece needs its own end point, because no following segment will add
                // one to this polyline.
                if (!hasWidth)
                {
                    AddPoint(currentVertex, currentPolyline);
                }

                previousVertex = currentVertex;
            }

            if (closed)
            {
                // With a single vertex the loop made no polyline, so the closing segment needs one
                // created here. That segment has zero length, so only the AddPoint below adds
                // anything.
                if (currentPolyline == null || !hasWidth)
                {
                    currentPolyline = new Polyline2D2WN(count, closed & hasWidth);
                    polylines.Add(currentPolyline);
                }

                IVertex2D vertexZero = vertices.GetIVertex2D(0);

                ProcessSegment(
                    graphicsConfig,
                    currentPolyline,
                    previousVertex,
                    vertexZero);

                if (!hasWidth)
                {
                    AddPoint(vertexZero, currentPolyline);
                }
            }
            else if (hasWidth)
            {
                // With width and a single vertex the loop created nothing, so the polyline is made
                // here to hold that lone vertex.
                if (currentPolyline == null)
                {
                    currentPolyline = new Polyline2D2WN(count, closed & hasWidth);
                    polylines.Add(currentPolyline);
                }

                // An open wide polyline ends with the last vertex, just as in CreatePolyline.
                // Without width, each piece already received its end point inside the loop.
                AddPoint(previousVertex, currentPolyline);
            }

            return polylines;
        }

        /// <summary>
        /// Appends the vertex position with its resolved widths; zero widths take the builder
        /// defaults. No normals are set.
        /// </summary>
        private void AddPoint(IVertex2D vertex, Polyline2D2WN polyline)
        {
            double startWidth = vertex.StartWidth == 0 ? this.startWidth : vertex.StartWidth;
            double endWidth = vertex.EndWidth == 0 ? this.endWidth : vertex.EndWidth;
            var point = new Point2D2WN(vertex.Position, startWidth, endWidth);
            polyline.Add(point);
        }

        /// <summary>
        /// Skips segments whose end points are exactly equal, so duplicate vertices add no point. A
        /// bulge within 1e-8 of zero counts as straight.
        /// </summary>
        private void ProcessSegment(
            GraphicsConfig graphicsConfig,
            Polyline2D2WN polyline,
            IVertex2D v1,
            IVertex2D v2)
        {
            if (v1.Position != v2.Position)
            {
                if (MathUtil.AreApproxEqual(v1.Bulge, 0, 1e-8))
                {
                    AddLine(polyline, v1, v2);
                }
                else
                {
                    AddArc(graphicsConfig, polyline, v1, v2);
                }
            }
        }

        /// <summary>
        /// The single point added carries the left-hand unit perpendicular of the segment as both
        /// its start and end normal. For example, direction (3,0) gives normal (0,1).
        /// </summary>
        private void AddLine(Polyline2D2WN polylinePoints, IVertex2D v1, IVertex2D v2)
        {
            double startWidth = v1.StartWidth == 0 ? this.startWidth : v1.StartWidth;
            double endWidth = v1.EndWidth == 0 ? this.endWidth : v1.EndWidth;
            Vector2D dir = v2.Position - v1.Position;
            var point = new Point2D2WN(v1.Position, startWidth, endWidth);
            point.StartNormal = new Vector2D(-dir.Y, dir.X).GetUnit();
            point.EndNormal = point.StartNormal;
            polylinePoints.Add(point);
        }

        /// <summary>
        /// Approximates the bulged segment by chords and adds every point except the end vertex.
        /// Each point carries a start and end width and start and end normals. If the resolved
        /// chord count is below 2, the arc is added as a straight line instead.
        /// </summary>
        private void AddArc(
            GraphicsConfig graphicsConfig,
            Polyline2D2WN polyline,
            IVertex2D v1,
            IVertex2D v2)
        {
            double startWidth = v1.StartWidth == 0 ? this.startWidth : v1.StartWidth;
            double endWidth = v1.EndWidth == 0 ? this.endWidth : v1.EndWidth;
            Vector2D v1P2 = v2.Position - v1.Position;
            double v1v2Length = v1P2.GetLength();
            // The included angle is four times the arctangent of the bulge, so a bulge of 1 gives
            // a semicircle with angle π, and a negative bulge gives a negative angle.
            double angleV1v2 = 4.0 * Math.Atan(v1.Bulge);
            // The radius comes from the half-chord and the half angle. For chord 2 and bulge 1: 2
            // / (2 · |sin(π/2)|) = 1.
            double centerV1v2Length = v1v2Length / (2.0 * Math.Abs(Math.Sin(angleV1v2 * 0.5)));
            Vector2D unitV1V2 = v1P2;
            unitV1V2.Normalize();
            double sign = Math.Sign(v1.Bulge);
            // This is the unit perpendicular to the chord, pointing left for a positive bulge and
            // right for a negative one. The center lies along it from the chord midpoint.
            Vector2D l = new Vector2D(-unitV1V2.Y, unitV1V2.X) * sign;
            Vector2D l1 = v2.Position.ToVector2D();
            Vector2D l2 = v1.Position.ToVector2D();
            Vector2D l3 = (l1 + l2) * 0.5;
            // The offset from the midpoint to the center is the radius times cos(angle/2). It is 0
            // for a semicircle, positive for smaller arcs and negative for bulge magnitudes above
            // 1, which moves the center to the other side of the chord.
            Vector2D l4 = l * Math.Cos(angleV1v2 * 0.5) * centerV1v2Length;
            var center = (Point2D)(l3 + l4);
            Vector2D centerStart = v1.Position - center;
            double startAngle = Math.Atan2(centerStart.Y, centerStart.X);
            Vector2D centerEnd = v2.Position - center;
            double endAngle = Math.Atan2(centerEnd.Y, centerEnd.X);
            double currentAngle = startAngle;
            // The step angle is signed by the bulge, so stepping from startAngle moves
            // counterclockwise for a positive bulge and clockwise for a negative one.
            double angleRange = sign * TwoPi / graphicsConfig.NoOfArcLineSegments;
            // Unwraps endAngle so that it is at least startAngle. The difference is then the
            // counterclockwise span from start to end.
            while (endAngle < startAngle)
            {
                endAngle += TwoPi;
            }
            double angleSegments;
            // A clockwise arc covers the rest of the circle from the counterclockwise span. From
            // (0,0) to (2,0) with bulge -1, the center is (1,0), the start angle is π and the end
            // angle is 2π after unwrapping, so the sweep is 2π − π = π.
            if (v1.Bulge < 0)
            {
                angleSegments = TwoPi - (endAngle - startAngle);
            }
            else
            {
                angleSegments = endAngle - startAngle;
            }
            double approxSegments = Math.Abs(angleSegments / angleRange);
            // Short arcs are forced up to the configured minimum chord count, and the step is
            // recomputed so that this many equal steps cover the sweep.
            if (approxSegments < graphicsConfig.NoOfArcLineSegmentsMinimum)
            {
                approxSegments = graphicsConfig.NoOfArcLineSegmentsMinimum;
                angleRange = sign * Math.Abs(angleSegments / graphicsConfig.NoOfArcLineSegmentsMinimum);
            }

            // Fewer than two chords can only happen when the configured minimum is below 2. The
            // segment is then drawn as one straight line.
            if (approxSegments < 2)
            {
                AddLine(polyline, v1, v2);
                return;
            }
            double startSegmentWidth = startWidth;
            // Width changes linearly over the fractional chord count. With start width 1, end
            // width 2 and 2.5 chords, the delta is 0.4. There are ceil(2.5) = 3 chords, with
            // widths 1→1.4, 1.4→1.8 and 1.8→2.0; the last is clamped from 2.2 by NextSegmentWidth.
            double widthDeltaPerSegment = (endWidth - startWidth) / approxSegments;
            int nSegments = (int)Math.Ceiling(approxSegments);
            double currentEndWidth = NextSegmentWidth(startSegmentWidth, widthDeltaPerSegment, endWidth);
            double cosCurrentAngle = Math.Cos(currentAngle);
            double sinCurrentAngle = Math.Sin(currentAngle);
            // The first arc point is recomputed from the center, startAngle and radius rather than
            // copied from v1.Position, so it can differ from it by rounding.
            Point2D2WN previousPoint = 
                new Point2D2WN(
                    center + new Vector2D(cosCurrentAngle * centerV1v2Length, sinCurrentAngle * centerV1v2Length),
                    startSegmentWidth,
                    currentEndWidth);
            // The normal is the radial direction times -sign, which is the left-hand normal of
            // travel. For a counterclockwise arc it points toward the center, and for a clockwise
            // arc away from it.
            previousPoint.StartNormal = -sign * new Vector2D(cosCurrentAngle, sinCurrentAngle);
            polyline.Add(previousPoint);
            startSegmentWidth = currentEndWidth;
            currentAngle += angleRange;
            // Each later chord start is marked as interpolated. The previous point's end normal is
            // set to the new point's normal, so normals are continuous across chord joints.
            for (int j = 1; j < nSegments; j++)
            {
                cosCurrentAngle = Math.Cos(currentAngle);
                sinCurrentAngle = Math.Sin(currentAngle);
                Vector2D normVec = -sign * new Vector2D(cosCurrentAngle, sinCurrentAngle);
                previousPoint.EndNormal = normVec;
                Point2D point = center + new Vector2D(cosCurrentAngle * centerV1v2Length, sinCurrentAngle * centerV1v2Length);
                currentEndWidth = NextSegmentWidth(startSegmentWidth, widthDeltaPerSegment, endWidth);
                var point2 = new Point2D2WN(point, startSegmentWidth, currentEndWidth);
                point2.IsInterpolatedPoint = true;
                point2.StartNormal = normVec;
                polyline.Add(point2);
                startSegmentWidth = currentEndWidth;
                currentAngle += angleRange;
                previousPoint = point2;
            }
            // The last chord's end normal uses the exact end angle, not the accumulated step
            // angle, so it matches the direction at the end vertex.
            previousPoint.EndNormal = -sign * new Vector2D(Math.Cos(endAngle), Math.Sin(endAngle));
        }

        /// <summary>
        /// Adds one step to the width but never passes endWidth in the direction of the change. For
        /// example, width 1.8, delta 0.4 and end 2 gives min(2, 2.2) = 2.
        /// </summary>
        private static double NextSegmentWidth(double width, double delta, double endWidth)
        {
            return delta < 0
                ? Math.Max(endWidth, width + delta)
                : Math.Min(endWidth, width + delta);
        }

        #endregion

        #region Point2D conversions

        /// <summary>
        /// The same walk as CreatePolyline, but it emits bare positions without widths or normals.
        /// Arc chord counts here have no minimum.
        /// </summary>
        internal static class NarrowPolylineBuilder
        {
            /// <summary>
            /// Follows the same rules as the wide CreatePolyline: each segment adds its start
            /// point, an open polyline appends the last vertex, a closed one runs back to vertex 0
            /// without repeating it, and empty input gives an empty polyline.
            /// </summary>
            internal static Polyline2DE CreatePolyline(
                IVertex2DCollection vertices,
                GraphicsConfig graphicsConfig,
                bool closed)
            {
                int count = vertices.Count;

                if (count == 0)
                {
                    return new Polyline2DE(0);
                }

                IVertex2D previousVertex = vertices.GetIVertex2D(0);

                var currentPolyline = new Polyline2DE(count, closed);

                for (int i = 1; i < count; i++)
                {
                    IVertex2D currentVertex = vertices.GetIVertex2D(i);
                    ProcessSegment(
                        graphicsConfig,
                        currentPolyline,
                        previousVertex,
                        currentVertex);
                    previousVertex = currentVertex;
                }

                if (closed)
                {
                    ProcessSegment(
                        graphicsConfig,
                        currentPolyline,
                        previousVertex,
                        vertices.GetIVertex2D(0));
                }
                else
                {
                    currentPolyline.Add(new Point2DE(previousVertex.Position));
                }

                return currentPolyline;
            }

            /// <summary>
            /// Coincident end points add nothing. Otherwise the bulge test picks between a single
            /// start point and a chord approximation.
            /// </summary>
            private static void ProcessSegment(
                GraphicsConfig graphicsConfig,
                Polyline2DE polyline,
                IVertex2D v1,
                IVertex2D v2)
            {
                if (v1.Position != v2.Position)
                {
                    if (DxfVertex2D.IsBulgeApproximatelyZero(v1.Bulge))
                    {
                        AddLine(polyline, v1, v2);
                    }
                    else
                    {
                        AddArc(graphicsConfig, polyline, v1, v2);
                    }
                }
            }

            /// <summary>
            /// A straight segment adds only its start position; the end comes from the next segment
            /// or the final append.
            /// </summary>
            private static void AddLine(Polyline2DE polylinePoints, IVertex2D v1, IVertex2D v2)
            {
                polylinePoints.Add(new Point2DE(v1.Position));
            }

            /// <summary>
            /// Uses the same bulge-to-circle construction as the wide AddArc. It adds the
            /// recomputed start point followed by interpolated chord points, but neither a minimum
            /// count nor a fallback to a straight line.
            /// </summary>
            private static void AddArc(
                GraphicsConfig graphicsConfig,
                Polyline2DE polylinePoints,
                IVertex2D v1,
                IVertex2D v2)
            {
                Vector2D v1P2 = v2.Position - v1.Position;
                double v1v2Length = v1P2.GetLength();
                double angleV1v2 = 4.0 * Math.Atan(v1.Bulge);
                double centerV1v2Length = v1v2Length / (2.0 * Math.Abs(Math.Sin(angleV1v2 * 0.5)));
                Vector2D unitV1V2 = v1P2;
                unitV1V2.Normalize();
                double sign = Math.Sign(v1.Bulge);
                Vector2D l = new Vector2D(-unitV1V2.Y, unitV1V2.X) * sign;
                Vector2D l1 = v2.Position.ToVector2D();
                Vector2D l2 = v1.Position.ToVector2D();
                Vector2D l3 = (l1 + l2) * 0.5;
                Vector2D l4 = l * Math.Cos(angleV1v2 * 0.5) * centerV1v2Length;
                var center = (Point2D)(l3 + l4);
                Vector2D centerStart = v1.Position - center;
                double startAngle = Math.Atan2(centerStart.Y, centerStart.X);
                Vector2D centerEnd = v2.Position - center;
                double endAngle = Math.Atan2(centerEnd.Y, centerEnd.X);
                double currentAngle = startAngle;
                double angleRange = sign * TwoPi / graphicsConfig.NoOfArcLineSegments;
                while (endAngle < startAngle)
                {
                    endAngle += TwoPi;
                }
                double angleStep;
                // The chord count is the sweep divided by the configured step. For a semicircle
                // with 32 configured segments, that is π / (2π/32) = 16 chords.
                if (v1.Bulge < 0)
                {
                    angleStep = Math.Abs((TwoPi - (endAngle - startAngle)) / angleRange);
                }
                else
                {
                    angleStep = Math.Abs(endAngle - startAngle) / angleRange;
                }

                // The count is rounded up, so the last chord may be shorter. Because two distinct
                // points with a non-zero bulge give a positive sweep, this is at least 1.
                int nSegments = (int)Math.Ceiling(angleStep);
                double cosCurrentAngle = Math.Cos(currentAngle);
                double sinCurrentAngle = Math.Sin(currentAngle);
                Point2D point = center + new Vector2D(cosCurrentAngle * centerV1v2Length, sinCurrentAngle * centerV1v2Length);
                polylinePoints.Add(new Point2DE(point));
                currentAngle += angleRange;
                // Points are placed at startAngle plus whole multiples of the signed step. The end
                // vertex itself is left to the caller.
                for (int j = 1; j < nSegments; j++)
                {
                    cosCurrentAngle = Math.Cos(currentAngle);
                    sinCurrentAngle = Math.Sin(currentAngle);
                    point = center + new Vector2D(cosCurrentAngle * centerV1v2Length, sinCurrentAngle * centerV1v2Length);
                    polylinePoints.Add(new Point2DE(point) { IsInterpolatedPoint = true });
                    currentAngle += angleRange;
                }
            }
        }

        #endregion

        #region Path3D conversions

        /// <summary>
        /// Converts the vertices into one Path4D subpath of straight lines and exact circular arcs
        /// instead of chord approximations.
        /// </summary>
        internal static class PolylinePathBuilder
        {
            /// <summary>
            /// Starts with a move to vertex 0 and then adds one line or arc per segment; duplicate
            /// positions add nothing. A closed path gets an explicit closing arc only when the last
            /// bulge is non-zero. A straight closing edge is left to Close, which joins the current
            /// point back to vertex 0.
            /// </summary>
            internal static Path4D CreatePath(IVertex2DCollection vertices, bool closed)
            {
                int count = vertices.Count;

                if (count == 0)
                {
                    return emptyPath;
                }

                var polyBuilder = new Path4D.Builder(vertices.Count + 2, vertices.Count, 0, vertices.Count);

                IVertex2D previousVertex = vertices.GetIVertex2D(0);

                polyBuilder.MoveTo((Vector4D)previousVertex.Position);

                for (int i = 1; i < count; i++)
                {
                    IVertex2D vertex = vertices.GetIVertex2D(i);
                    ProcessSegment(polyBuilder, previousVertex, vertex);
                    previousVertex = vertex;
                }

                // The closing segment is added only when it is curved; a straight closing edge
                // would duplicate what Close draws.
                if (closed && !DxfVertex2D.IsBulgeApproximatelyZero(previousVertex.Bulge))
                {
                    ProcessSegment(
                        polyBuilder,
                        previousVertex,
                        vertices.GetIVertex2D(0));
                }

                if (closed)
                {
                    polyBuilder.Close();
                }

                polyBuilder.End();

                return polyBuilder.GetPath();
            }

            /// <summary>
            /// Equal end points produce no segment. Otherwise the bulge decides between a line and
            /// an arc to v2.
            /// </summary>
            private static void ProcessSegment(
                Path4D.Builder polyPath,
                IVertex2D v1,
                IVertex2D v2)
            {
                if (v1.Position != v2.Position)
                {
                    if (DxfVertex2D.IsBulgeApproximatelyZero(v1.Bulge))
                    {
                        AddLine(polyPath, v1, v2);
                    }
                    else
                    {
                        AddArcSegment(polyPath, v1, v2);
                    }
                }
            }

            /// <summary>
            /// The path already stands at v1, so only the end point is appended.
            /// </summary>
            private static void AddLine(
                Path4D.Builder polyPath,
                IVertex2D v1,
                IVertex2D v2)
            {
                polyPath.LineTo((Vector4D)v2.Position);
            }

            /// <summary>
            /// Computes the circle from chord and bulge exactly as the polyline builders do. It
            /// hands the arc to the path builder as a unit-circle arc mapped by a translation to
            /// the center times a scaling by the radius. The path must already stand at v1.
            /// </summary>
            internal static void AddArcSegment(
                Path4D.Builder polyPath,
                IVertex2D v1,
                IVertex2D v2)
            {
                Vector2D v1P2 = v2.Position - v1.Position;
                double v1v2Length = v1P2.GetLength();
                double angleV1v2 = 4.0 * Math.Atan(v1.Bulge);
                double centerV1v2Length = v1v2Length / (2.0 * Math.Abs(Math.Sin(angleV1v2 * 0.5)));
                Vector2D unitV1V2 = v1P2;
                unitV1V2.Normalize();
                double sign = Math.Sign(v1.Bulge);
                Vector2D centerLocation = new Vector2D(-unitV1V2.Y, unitV1V2.X) * sign;
                Vector2D l = centerLocation;
                double l1 = Math.Cos(angleV1v2 * 0.5);
                var l2 = v2.Position.ToVector2D();
                Vector2D l3 = v1.Position.ToVector2D();
                Vector2D l4 = (l2 + l3) * 0.5;
                Vector2D l5 = l * l1 * centerV1v2Length;
                var center = (Point2D)(l4 + l5);
                Vector2D centerStart = v1.Position - center;
                double startAngle = Math.Atan2(centerStart.Y, centerStart.X);
                Vector2D centerEnd = v2.Position - center;
                double endAngle = Math.Atan2(centerEnd.Y, centerEnd.X);
                // After unwrapping, endAngle is never less than startAngle. The direction of
                // travel is given by the clockwise flag, which is true for a negative bulge.
                while (endAngle < startAngle)
                {
                    endAngle += TwoPi;
                }

                polyPath.AddArc(
                    Transformation4D.Translation(center.X, center.Y, 0) * Transformation4D.Scaling(centerV1v2Length),
                    startAngle,
                    endAngle,
                    v1.Bulge < 0);
            }
        }

        #endregion

        #region Wide polyline paths

        /// <summary>
        /// Builds a filled outline Path4D for a polyline with widths. Straight wide segments become
        /// quads joined by mitred corners, wide arcs become ring pieces bounded by rational or
        /// fitted splines, and zero-width segments become plain stroked lines. Every CreatePath
        /// call resets all fields, so an instance can be reused sequentially but not shared between
        /// concurrent calls.
        /// </summary>
        internal class WidePolylinePathWriter
        {
            /// <summary>
            /// Builder receiving all output; it is replaced at the start of each CreatePath.
            /// </summary>
            private Path4D.Builder path;
            private double lastWidth;
            /// <summary>
            /// Records whether the last piece was a plain line or a widened shape.
            /// </summary>
            private StrokeState state;
            private bool closed;
            /// <summary>
            /// Quad of segment 0, remembered so that a closed polyline can mitre its last segment
            /// into it at the end.
            /// </summary>
            private WidthQuad firstQuad;
            /// <summary>
            /// Quad whose outline is still open, waiting for the next segment's corner to be
            /// closed. Null when no outline is pending.
            /// </summary>
            private WidthQuad lastQuad;

            /// <summary>
            /// Resets the per-call state and walks the segments in order. For a closed polyline it
            /// then processes the closing segment and closes the pending outline against the first
            /// quad. An open polyline instead caps the pending outline with the last quad's end
            /// edge. Empty input returns the shared empty path.
            /// </summary>
            internal Path4D CreatePath(
                IVertex2DCollection vertices,
                bool closed,
                double startWidth,
                double endWidth,
                bool unusedOption = true)
            {
                int count = vertices.Count;

                if (count == 0)
                {
                    return emptyPath;
                }

                lastWidth = double.MinValue;
                state = StrokeState.None;
                lastQuad = null;
                firstQuad = null;
                this.closed = closed;
                path = new Path4D.Builder();

                IVertex2D previousVertex = vertices.GetIVertex2D(0);

                // When the last vertex lies on vertex 0, the closing segment would have zero
                // length. The local flag is cleared, so the polyline is finished as open.
                if (closed && Point2D.AreApproxEqual(vertices.GetIVertex2D(0).Position, vertices.GetIVertex2D(count - 1).Position))
                {
                    closed = false;
                }

                // With a straight closing segment, its quad is installed as lastQuad before the
                // loop. The first segment then mitres against it instead of getting a square start
                // cap.
                if (closed)
                {
                    IVertex2D lastVertex = vertices.GetIVertex2D(count - 1);
                    if (DxfVertex2D.IsBulgeApproximatelyZero(lastVertex.Bulge))
                    {
                        SetClosingQuad(
                            lastVertex,
                            vertices.GetIVertex2D(0),
                            GetStartWidth(lastVertex, startWidth),
                            GetEndWidth(lastVertex, endWidth));
                    }
                }

                int i = 1;
                for (; i < count; i++)
                {
                    // Each segment takes its widths from its start vertex, falling back to the
                    // defaults for zero values.
                    GetWidths(previousVertex, startWidth, endWidth, out double segmentStartWidth, out double segmentEndWidth);
                    IVertex2D vertex = vertices.GetIVertex2D(i);
                    ProcessSegment(i - 1, previousVertex, vertex, segmentStartWidth, segmentEndWidth);
                    previousVertex = vertex;
                }

                if (closed)
                {
                    GetWidths(previousVertex, startWidth, endWidth, out double segmentStartWidth, out double segmentEndWidth);
                    IVertex2D vertexZero = vertices.GetIVertex2D(0);
                    // The closing segment gets index i, which equals count here, so it is never
                    // recorded as firstQuad.
                    ProcessSegment(i, previousVertex, vertexZero, segmentStartWidth, segmentEndWidth);
                    // Closes the outline of the closing segment at the corner it shares with the
                    // first quad. The first quad's outline already started from that same corner.
                    FinishQuad(firstQuad);
                }
                else
                {
                    // Caps the last open outline with the end edge of its quad.
                    FinishQuad(null);
                }

                Path4D result = path.GetPath();
                // The built path is validated before it is returned.
                result.AssertIsValid();
                return result;
            }

            /// <summary>
            /// Resolves both widths of a segment from its start vertex. A value of exactly zero
            /// takes the default, so with defaults 1 and 2 a vertex with widths (0, 3) resolves to
            /// (1, 3).
            /// </summary>
            private static void GetWidths(
                IVertex2D vertex,
                double defaultStartWidth,
                double defaultEndWidth,
                out double startWidth,
                out double endWidth)
            {
                startWidth = vertex.StartWidth;
                if (startWidth == 0)
                {
                    startWidth = defaultStartWidth;
                }
                endWidth = vertex.EndWidth;
                if (endWidth == 0)
                {
                    endWidth = defaultEndWidth;
                }
            }

            private double GetStartWidth(IVertex2D vertex, double defaultWidth)
            {
                if (vertex.StartWidth != 0)
                {
                    return vertex.StartWidth;
                }
                return defaultWidth;
            }

            private double GetEndWidth(IVertex2D vertex, double defaultWidth)
            {
                if (vertex.EndWidth != 0)
                {
                    return vertex.EndWidth;
                }
                return defaultWidth;
            }

            /// <summary>
            /// Appends source to target in reverse order: the last point first, lines reversed
            /// point by point, and spline and NURBS segments with their control points and knots
            /// reversed. With connect, a line joins target's current point to source's last point;
            /// otherwise a new subpath starts there. Target is then closed and source is emptied.
            /// </summary>
            private void AppendReversed(Path4D.Builder target, Path4D.Builder source, bool connect = true)
            {
                if (source.SegmentTypes.Count == 0)
                {
                    return;
                }

                // The cursors start at the ends of the three source lists, because segments are
                // consumed last to first.
                int i = source.Points.Count - 1;
                int j = source.Ints.Count - 1;
                int k = source.Doubles.Count - 1;

                if (connect)
                {
                    target.LineTo(source.Points[i]);
                }
                else
                {
                    target.MoveTo(source.Points[i]);
                }
                i--;
                // The loop stops before segment 0, the opening move of source, whose point is
                // reached by the last reversed segment instead.
                for (int l = source.SegmentTypes.Count - 1; l > 0; l--)
                {
                    PathSegmentType type = source.SegmentTypes[l];
                    switch (type)
                    {
                        case PathSegmentType.Line:
                            target.LineTo(source.Points[i]);
                            i--;
                            break;
                        case PathSegmentType.BSpline:
                            target.SegmentTypes.Add(PathSegmentType.BSpline);
                            // A spline segment stores its total control point count, counting the
                            // point the path stood on before it. Only count − 1 points were
                            // stored, so that many are copied back.
                            int splinePointCount = source.Ints[j];
                            j--;
                            target.Ints.Add(splinePointCount);
                            for (int m = 1; m < splinePointCount; m++)
                            {
                                target.Points.Add(source.Points[i]);
                                i--;
                            }

                            const int stepsToFirstKnot = 2;
                            // A degree-two spline with n control points carries n + 3 knots, so
                            // its first knot sits n + 2 entries before its last one.
                            double splineFirstKnot = source.Doubles[k - (splinePointCount + stepsToFirstKnot)];
                            double splineLastKnot = source.Doubles[k];
                            double splineKnotSum = splineFirstKnot + splineLastKnot;
                            // Each knot is mirrored as first + last − knot while walking
                            // backwards, which keeps the parameter range and reverses its
                            // direction. For example, the knots 0,0,0,1,1,3,3,3 become
                            // 0,0,0,2,2,3,3,3.
                            for (int n = (splinePointCount + stepsToFirstKnot + 1) - 1; n >= 0; n--)
                            {
                                target.Doubles.Add(splineKnotSum - source.Doubles[k]);
                                k--;
                            }
                            break;
                        case PathSegmentType.NURBS:
                            target.SegmentTypes.Add(PathSegmentType.NURBS);
                            int nurbsPointCount = source.Ints[j];
                            j--;
                            target.Ints.Add(nurbsPointCount);
                            for (int p = 1; p < nurbsPointCount; p++)
                            {
                                target.Points.Add(source.Points[i]);
                                i--;
                            }

                            // NURBS segments here are cubic, with n + 4 knots, so the first knot
                            // sits n + 3 entries before the last. The mirroring works the same
                            // way.
                            const int stepsToFirstKnotNurbs = 3;
                            double nurbsFirstKnot = source.Doubles[k - (nurbsPointCount + stepsToFirstKnotNurbs)];
                            double nurbsLastKnot = source.Doubles[k];
                            double nurbsKnotSum = nurbsFirstKnot + nurbsLastKnot;
                            for (int q = (nurbsPointCount + stepsToFirstKnotNurbs + 1) - 1; q >= 0; q--)
                            {
                                target.Doubles.Add(nurbsKnotSum - source.Doubles[k]);
                                k--;
                            }
                            break;
                        default:
                            throw new Exception("Unexpected path segment type " + source.SegmentTypes[l]);
                    }
                }
                // Closing joins the last reversed point, which is source's start point, back to
                // the start of target's subpath. This forms the second cap of a ring piece.
                target.Close();
                // Source is emptied after copying, so it cannot be appended twice.
                source.Clear();
            }

            /// <summary>
            /// Coincident end points produce nothing. Otherwise the bulge picks between a quad or
            /// line and an arc piece.
            /// </summary>
            private void ProcessSegment(int index, IVertex2D v1, IVertex2D v2, double startWidth, double endWidth)
            {
                if (v1.Position != v2.Position)
                {
                    if (DxfVertex2D.IsBulgeApproximatelyZero(v1.Bulge))
                    {
                        AddLine(index, v1, v2, startWidth, endWidth);
                    }
                    else
                    {
                        AddArc(v1, v2, startWidth, endWidth);
                    }
                }
                lastWidth = endWidth;
            }

            /// <summary>
            /// Closes the pending outline of lastQuad, if one is open. With no next quad it draws
            /// the quad's end edge as a square cap; with a next quad it ends at the mitre corners
            /// shared with that quad.
            /// </summary>
            private void FinishQuad(WidthQuad nextQuad)
            {
                // Nothing happens when no quad is pending, when the path is empty, or when the
                // current subpath has just started.
                if (lastQuad != null && path.SegmentTypes.Count > 0 && !path.IsAtStartOfPath())
                {
                    if (nextQuad == null)
                    {
                        path.LineTo((Vector4D)lastQuad.EndLeft);
                        path.LineTo((Vector4D)lastQuad.EndRight);
                        path.Close();
                        path.EndPath();
                        return;
                    }

                    JoinQuads(nextQuad, out _, out _);
                }
            }

            /// <summary>
            /// A zero-width segment becomes its own line subpath after any pending outline is
            /// capped. A wide segment becomes a quad whose outline begins at its start edge and
            /// stays open until the next call closes it at a mitre corner or a cap. Index 0 marks
            /// the quad to reuse when a closed polyline wraps around.
            /// </summary>
            private void AddLine(int index, IVertex2D v1, IVertex2D v2, double startWidth, double endWidth)
            {
                if (startWidth == 0 && endWidth == 0)
                {
                    if (lastQuad != null)
                    {
                        FinishQuad(null);
                    }
                    path.MoveTo((Vector4D)v1.Position);
                    path.LineTo((Vector4D)v2.Position);
                    path.EndPath();
                    state = StrokeState.Line;
                    lastQuad = null;
                    return;
                }

                Vector2D dir = v2.Position - v1.Position;
                // This perpendicular points right of travel, so subtracting the offset gives the
                // left edge. For direction (1,0) the normal is (0,-1), and a width of 2 puts the
                // left edge at y + 1.
                Vector2D normal = new Vector2D(dir.Y, -dir.X).GetUnit();
                Vector2D startOffset = 0.5 * startWidth * normal;
                Vector2D endOffset = 0.5 * endWidth * normal;
                var quad = new WidthQuad(
                    v1.Position - startOffset,
                    v2.Position - endOffset,
                    v1.Position + startOffset,
                    v2.Position + endOffset);

                // With no predecessor the outline starts with a square cap from the right start
                // corner to the left start corner.
                if (lastQuad == null)
                {
                    path.MoveTo((Vector4D)quad.StartRight);
                    path.LineTo((Vector4D)quad.StartLeft);
                }
                else
                {
                    // JoinQuads closes the predecessor's outline at the shared mitre corners. The
                    // new outline starts at the same corners, or at its own start edge when the
                    // edges are parallel.
                    JoinQuads(quad, out Point2D? leftCorner, out Point2D? rightCorner);
                    if (rightCorner.HasValue)
                    {
                        path.MoveTo((Vector4D)rightCorner.Value);
                    }
                    else
                    {
                        path.MoveTo((Vector4D)quad.StartRight);
                    }
                    if (leftCorner.HasValue)
                    {
                        path.LineTo((Vector4D)leftCorner.Value);
                    }
                    else
                    {
                        path.LineTo((Vector4D)quad.StartLeft);
                    }
                }

                state = StrokeState.Quad;
                lastQuad = quad;
                if (index == 0)
                {
                    firstQuad = quad;
                }
            }

            /// <summary>
            /// Intersects the left edges and the right edges of the last and next quads as infinite
            /// lines. Both corners are kept only when both intersections exist; otherwise both are
            /// null and the last quad's plain end points are used. If an outline is open, it is
            /// finished through the chosen points and closed.
            /// </summary>
            private void JoinQuads(WidthQuad nextQuad, out Point2D? leftCorner, out Point2D? rightCorner)
            {
                leftCorner = DxfUtil.GetIntersection(lastQuad.LeftEdgeLine, nextQuad.LeftEdgeLine);
                if (leftCorner.HasValue)
                {
                    rightCorner = DxfUtil.GetIntersection(lastQuad.RightEdgeLine, nextQuad.RightEdgeLine);
                    if (!rightCorner.HasValue)
                    {
                        leftCorner = null;
                    }
                }
                else
                {
                    rightCorner = null;
                }

                // When no outline is open, for example the first segment of a closed polyline
                // joining the pre-built closing quad, only the corners are computed. Nothing is
                // drawn.
                if (!path.IsAtStartOfPath())
                {
                    if (leftCorner.HasValue)
                    {
                        path.LineTo((Vector4D)leftCorner.Value);
                        path.LineTo((Vector4D)rightCorner.Value);
                    }
                    else
                    {
                        path.LineTo((Vector4D)lastQuad.EndLeft);
                        path.LineTo((Vector4D)lastQuad.EndRight);
                    }
                    path.Close();
                    path.EndPath();
                }
            }

            /// <summary>
            /// A zero-width arc becomes an exact arc subpath. A wide arc caps any pending outline
            /// and then emits a ring piece between the two offset circles, as constant-width
            /// rational arcs or as fitted splines when the width varies. lastQuad is always cleared
            /// afterwards, so a following straight segment starts with a square cap.
            /// </summary>
            private void AddArc(IVertex2D v1, IVertex2D v2, double startWidth, double endWidth)
            {
                if (startWidth == 0 && endWidth == 0)
                {
                    if (lastQuad != null)
                    {
                        FinishQuad(null);
                    }
                    path.MoveTo((Vector4D)v1.Position);
                    PolylinePathBuilder.AddArcSegment(path, v1, v2);
                    path.EndPath();
                    state = StrokeState.Line;
                }
                else
                {
                    FinishQuad(null);
                    Vector2D v1P2 = v2.Position - v1.Position;
                    double v1v2Length = v1P2.GetLength();
                    double angleV1v2 = 4.0 * Math.Atan(v1.Bulge);
                    double radius = v1v2Length / (2.0 * Math.Abs(Math.Sin(angleV1v2 * 0.5)));
                    Vector2D unitV1V2 = v1P2;
                    unitV1V2.Normalize();
                    double sign = Math.Sign(v1.Bulge);
                    Vector2D l = new Vector2D(-unitV1V2.Y, unitV1V2.X) * sign;
                    Point2D center = (Point2D)(((Vector2D)v2.Position + (Vector2D)v1.Position) * 0.5) + l * Math.Cos(angleV1v2 * 0.5) * radius;
                    Vector2D centerStart = v1.Position - center;
                    double startAngle = Math.Atan2(centerStart.Y, centerStart.X);
                    Vector2D centerEnd = v2.Position - center;
                    double endAngle = Math.Atan2(centerEnd.Y, centerEnd.X);
                    while (endAngle < startAngle)
                    {
                        endAngle += TwoPi;
                    }

                    // A bulge below zero means clockwise travel. reachesCenter is true when both
                    // widths equal the diameter, so the edge on the center side collapses to the
                    // center.
                    bool clockwise = v1.Bulge < 0;
                    double diameter = 2.0 * radius;
                    bool reachesCenter =
                        MathUtil.AreApproxEqual(startWidth, diameter, 1e-8) &&
                        MathUtil.AreApproxEqual(endWidth, diameter, 1e-8);
                    // For a counterclockwise arc the inner side is the one that collapses; for a
                    // clockwise arc the halved width is negated later, so it is the outer one. The
                    // collapsed side is dropped and the ring piece becomes a wedge through the
                    // center.
                    bool drawInner = clockwise || !reachesCenter;
                    bool drawOuter = clockwise ? !reachesCenter : true;
                    if (MathUtil.AreApproxEqual(startWidth, endWidth))
                    {
                        // Widths are divided by the diameter, which gives half-widths in units of
                        // the radius, matching the unit circle the transform scales. Width 1 on
                        // radius 2 gives a half-width of 0.25, so the edges sit at radius factors
                        // 0.75 and 1.25.
                        AddConstantWidthArc(
                            Transformation4D.Translation(center.X, center.Y, 0) * Transformation4D.Scaling(radius),
                            startAngle,
                            endAngle,
                            clockwise,
                            startWidth / diameter,
                            drawInner,
                            drawOuter);
                    }
                    else
                    {
                        AddVariableWidthArc(
                            Transformation4D.Translation(center.X, center.Y, 0) * Transformation4D.Scaling(radius),
                            radius,
                            startAngle,
                            endAngle,
                            clockwise,
                            startWidth / diameter,
                            endWidth / diameter,
                            drawInner,
                            drawOuter);
                    }
                    state = StrokeState.Quad;
                }
                path.EndPath();
                lastQuad = null;
            }

            /// <summary>
            /// Builds the quad of a straight closing segment from the last vertex to vertex 0 with
            /// the same left/right construction as AddLine. If both widths are zero, lastQuad stays
            /// null.
            /// </summary>
            private void SetClosingQuad(IVertex2D v1, IVertex2D v2, double startWidth, double endWidth)
            {
                if (startWidth != 0 || endWidth != 0)
                {
                    Vector2D dir = v2.Position - v1.Position;
                    Vector2D normal = new Vector2D(dir.Y, -dir.X).GetUnit();
                    Vector2D startOffset = 0.5 * startWidth * normal;
                    Vector2D endOffset = 0.5 * endWidth * normal;
                    var quad = new WidthQuad(
                        v1.Position - startOffset,
                        v2.Position - endOffset,
                        v1.Position + startOffset,
                        v2.Position + endOffset);
                    lastQuad = quad;
                }
            }

            /// <summary>
            /// Emits one constant-width ring piece on the unit circle mapped by transform. Each
            /// edge is a degree-two spline of one to three rational arc pieces. The left edge goes
            /// into path; the right edge is built in a separate builder and appended reversed, so
            /// both edges and the two end caps form one closed subpath.
            /// </summary>
            private void AddConstantWidthArc(
                Matrix4D transform,
                double startAngle,
                double endAngle,
                bool clockwise,
                double halfWidth,
                bool inner,
                bool outer)
            {
                // Negating the half-width for clockwise travel keeps the side drawn into path on
                // the left of travel, which is the larger radius in that case.
                if (clockwise)
                {
                    halfWidth = -halfWidth;
                }
                // After normalizing, endAngle is made strictly greater than startAngle. Sweeps are
                // then measured counterclockwise before any clockwise correction.
                startAngle = MathUtil.NormalizeAngleTwoPi(startAngle);
                endAngle = MathUtil.NormalizeAngleTwoPi(endAngle);
                if (endAngle <= startAngle)
                {
                    endAngle += TwoPi;
                }

                Path4D.Builder outerPath = outer ? new Path4D.Builder() : null;
                // When only one side is drawn, that side starts at the center with a line to the
                // arc. The piece then closes back to the center as a wedge instead of a ring.
                bool singleSide = inner ^ outer;
                PathSegmentType startType = singleSide ? PathSegmentType.Line : PathSegmentType.Move;
                if (inner)
                {
                    if (singleSide)
                    {
                        path.MoveTo(transform.TransformTo4D(Point3D.Zero));
                    }
                    path.To(startType, transform.TransformTo4D((Point3D)((1.0 - halfWidth) * Vector3D.FromAngle(startAngle))));
                }
                if (outer)
                {
                    if (singleSide)
                    {
                        outerPath.MoveTo(transform.TransformTo4D(Point3D.Zero));
                    }
                    outerPath.To(startType, transform.TransformTo4D((Point3D)((1.0 + halfWidth) * Vector3D.FromAngle(startAngle))));
                }

                // A clockwise sweep becomes negative. For example, start π and end 2π give π − 2π
                // = −π.
                double sweep = endAngle - startAngle;
                if (clockwise)
                {
                    sweep -= TwoPi;
                }
                double absoluteSweep = Math.Abs(sweep);
                if (inner)
                {
                    path.SegmentTypes.Add(PathSegmentType.BSpline);
                }
                if (outer)
                {
                    outerPath.SegmentTypes.Add(PathSegmentType.BSpline);
                }

                // Larger sweeps are split into more equal pieces, at most three, so that each
                // rational quadratic piece covers a smaller angle.
                int arcCount;
                if (absoluteSweep > 4.1887902047863905)
                {
                    arcCount = 3;
                }
                else if (absoluteSweep > 2.0943951023931953)
                {
                    arcCount = 2;
                }
                else
                {
                    arcCount = 1;
                }

                double arcSweep = sweep / arcCount;
                double absoluteArcSweep = Math.Abs(arcSweep);
                // This equals cos(θ/2) for a piece of angle θ. A quarter circle gives weight
                // sin(π/4) ≈ 0.7071.
                double weight = Math.Sin(0.5 * (Math.PI - absoluteArcSweep));
                double inverseWeight = 1.0 / weight;
                // n pieces need 2n + 1 control points, counting the start point the path already
                // stands on.
                int pointCount = arcPointCounts[arcCount][0];
                if (inner)
                {
                    // Each piece's middle control point lies on the bisector at 1/weight times the
                    // edge radius, stored as a weighted point with that weight. For a quarter
                    // circle on radius 1 that distance is √2.
                    path.Points.Add(transform.Transform(Vector4D.FromWeightedEuclidean(
                        (Point3D)((1.0 - halfWidth) * Vector3D.FromAngle(startAngle + 0.5 * arcSweep) * inverseWeight), weight)));
                }
                if (outer)
                {
                    outerPath.Points.Add(transform.Transform(Vector4D.FromWeightedEuclidean(
                        (Point3D)((1.0 + halfWidth) * Vector3D.FromAngle(startAngle + 0.5 * arcSweep) * inverseWeight), weight)));
                }
                // Junctions between pieces lie on the edge circle and are stored unweighted. Each
                // is followed by the next piece's middle control point.
                for (int i = 1; i < arcCount; i++)
                {
                    if (inner)
                    {
                        path.Points.Add(transform.TransformTo4D((Point3D)((1.0 - halfWidth) * Vector3D.FromAngle(startAngle + i * arcSweep))));
                    }
                    if (outer)
                    {
                        outerPath.Points.Add(transform.TransformTo4D((Point3D)((1.0 + halfWidth) * Vector3D.FromAngle(startAngle + i * arcSweep))));
                    }
                    if (inner)
                    {
                        path.Points.Add(transform.Transform(Vector4D.FromWeightedEuclidean(
                            (Point3D)((1.0 - halfWidth) * Vector3D.FromAngle(startAngle + (i + 0.5) * arcSweep) * inverseWeight), weight)));
                    }
                    if (outer)
                    {
                        outerPath.Points.Add(transform.Transform(Vector4D.FromWeightedEuclidean(
                            (Point3D)((1.0 + halfWidth) * Vector3D.FromAngle(startAngle + (i + 0.5) * arcSweep) * inverseWeight), weight)));
                    }
                }
                // The end point is computed from endAngle itself, so the edge ends exactly at the
                // arc end regardless of rounding in the piece sweeps.
                if (inner)
                {
                    path.Points.Add(transform.TransformTo4D((Point3D)((1.0 - halfWidth) * Vector3D.FromAngle(endAngle))));
                }
                if (outer)
                {
                    outerPath.Points.Add(transform.TransformTo4D((Point3D)((1.0 + halfWidth) * Vector3D.FromAngle(endAngle))));
                }
                if (inner)
                {
                    path.Ints.Add(pointCount);
                }
                if (outer)
                {
                    outerPath.Ints.Add(pointCount);
                }

                // Clamped knot vectors for one to three pieces, each with n + 3 entries for n
                // control points and doubled interior knots at the junctions.
                double[] knots = arcKnots[arcCount];
                for (int i = 0; i < knots.Length; i++)
                {
                    if (inner)
                    {
                        path.Doubles.Add(knots[i]);
                    }
                    if (outer)
                    {
                        outerPath.Doubles.Add(knots[i]);
                    }
                }

                // With both sides drawn, the reversed right edge is joined by a line, which forms
                // the end cap. A wedge of only the right side starts its own subpath. A wedge of
                // only the left side is simply closed back to the center.
                if (outer)
                {
                    AppendReversed(path, outerPath, inner & outer);
                }
                else
                {
                    path.Close();
                }
                path.EndPath();
            }

            /// <summary>
            /// Emits a ring piece whose width changes linearly from start to end. Each edge is
            /// sampled in fragments, and a cubic spline is fitted through the samples with end
            /// tangents estimated just inside each end. The right edge is appended reversed, as in
            /// AddConstantWidthArc.
            /// </summary>
            private void AddVariableWidthArc(
                Matrix4D transform,
                double radius,
                double startAngle,
                double endAngle,
                bool clockwise,
                double startHalfWidth,
                double endHalfWidth,
                bool inner,
                bool outer)
            {
                // As in the constant-width case, negating for clockwise travel keeps the path-side
                // edge on the left of travel.
                if (clockwise)
                {
                    startHalfWidth = -startHalfWidth;
                    endHalfWidth = -endHalfWidth;
                }

                Path4D.Builder outerPath = outer ? new Path4D.Builder() : null;
                bool singleSide = inner ^ outer;
                PathSegmentType startType = singleSide ? PathSegmentType.Line : PathSegmentType.Move;
                if (inner)
                {
                    if (singleSide)
                    {
                        path.To(startType, transform.TransformTo4D(Point3D.Zero));
                    }
                    path.MoveTo(transform.TransformTo4D((Point3D)((1.0 - startHalfWidth) * Vector3D.FromAngle(startAngle))));
                }
                if (outer)
                {
                    if (singleSide)
                    {
                        outerPath.MoveTo(transform.TransformTo4D(Point3D.Zero));
                    }
                    outerPath.To(startType, transform.TransformTo4D((Point3D)((1.0 + startHalfWidth) * Vector3D.FromAngle(startAngle))));
                }

                startAngle = MathUtil.NormalizeAngleTwoPi(startAngle);
                endAngle = MathUtil.NormalizeAngleTwoPi(endAngle);
                if (endAngle <= startAngle)
                {
                    endAngle += TwoPi;
                }
                double sweep = endAngle - startAngle;
                if (clockwise)
                {
                    sweep -= TwoPi;
                }

                double absoluteSweep = Math.Abs(sweep);
                // This fixed value is the largest angle one sampled fragment may span. The
                // fragment count is the absolute sweep divided by it, rounded up.
                double maxAngle = 0.5410520681182421;
                int fragmentCount = (int)Math.Ceiling(absoluteSweep / maxAngle);
                Point3D[] innerPoints = inner ? new Point3D[fragmentCount + 1] : null;
                Point3D[] outerPoints = outer ? new Point3D[fragmentCount + 1] : null;
                int index = 0;
                double angle = startAngle;
                Vector3D direction = Vector3D.FromAngle(angle);
                double halfWidth = startHalfWidth;
                if (inner)
                {
                    innerPoints[index] = transform.Transform((Point3D)((1.0 - halfWidth) * direction));
                }
                if (outer)
                {
                    outerPoints[index] = transform.Transform((Point3D)((1.0 + halfWidth) * direction));
                }
                index++;

                // Angle and half-width advance by equal steps, so each edge gets fragmentCount + 1
                // samples from the start to the end of the arc.
                double angleStep = sweep / fragmentCount;
                double widthStep = (endHalfWidth - startHalfWidth) / fragmentCount;
                for (; index <= fragmentCount; index++)
                {
                    angle += angleStep;
                    direction = Vector3D.FromAngle(angle);
                    halfWidth += widthStep;
                    if (inner)
                    {
                        innerPoints[index] = transform.Transform((Point3D)((1.0 - halfWidth) * direction));
                    }
                    if (outer)
                    {
                        outerPoints[index] = transform.Transform((Point3D)((1.0 + halfWidth) * direction));
                    }
                }

                // End tangents come from points one tenth of a step inside each end. The
                // difference from the end sample gives the direction of each edge there.
                double tangentRatio = 10.0;
                direction = Vector3D.FromAngle(startAngle + angleStep / tangentRatio);
                halfWidth = startHalfWidth + widthStep / tangentRatio;
                Point3D innerStartNear = transform.Transform((Point3D)((1.0 - halfWidth) * direction));
                Point3D outerStartNear = transform.Transform((Point3D)((1.0 + halfWidth) * direction));
                direction = Vector3D.FromAngle(endAngle - angleStep / tangentRatio);
                halfWidth = endHalfWidth - widthStep / tangentRatio;
                Point3D innerEndNear = transform.Transform((Point3D)((1.0 - halfWidth) * direction));
                Point3D outerEndNear = transform.Transform((Point3D)((1.0 + halfWidth) * direction));
                Vector3D innerStartTangent = transform.Transform(innerStartNear - innerPoints[0]).GetUnit();
                Vector3D innerEndTangent = transform.Transform(innerPoints[fragmentCount] - innerEndNear).GetUnit();
                Vector3D outerStartTangent = transform.Transform(outerStartNear - outerPoints[0]).GetUnit();
                Vector3D outerEndTangent = transform.Transform(outerPoints[fragmentCount] - outerEndNear).GetUnit();
                if (inner)
                {
                    // The chord-parameterized interpolation passes through every sample. Its first
                    // control point is the start sample the path already stands on, which
                    // AddBSpline skips.
                    BSplineCurve3D innerCurve = DxfSpline.InterpolateFitPoints(KnotParameterization.Chord, innerPoints, innerStartTangent, innerEndTangent);
                    AddBSpline(path, innerCurve.ControlPoints, innerCurve.Knots);
                }
                if (outer)
                {
                    BSplineCurve3D outerCurve = DxfSpline.InterpolateFitPoints(KnotParameterization.Chord, outerPoints, outerStartTangent, outerEndTangent);
                    AddBSpline(outerPath, outerCurve.ControlPoints, outerCurve.Knots);
                }

                if (outer)
                {
                    AppendReversed(path, outerPath, inner & outer);
                }
                else
                {
                    path.Close();
                }
                path.EndPath();
            }

            /// <summary>
            /// Appends a cubic NURBS segment from the given control points and knots. The path must
            /// already stand on the first control point, so only the remaining points are stored.
            /// The segment records the full point count, and its knot list must have exactly count
            /// + 4 entries.
            /// </summary>
            internal static void AddBSpline(Path4D.Builder path, IList<Point3D> curvePoints, IList<double> knotList)
            {
                path.SegmentTypes.Add(PathSegmentType.NURBS);
                // A knot list of the wrong length throws before any point or knot is written,
                // although the segment type has already been added.
                if (knotList.Count != 3 + curvePoints.Count + 1)
                {
                    throw new ArgumentException("Malformed knot vector");
                }
                path.Ints.Add(curvePoints.Count);
                for (int i = 1; i < curvePoints.Count; i++)
                {
                    path.Points.Add((Vector4D)curvePoints[i]);
                }

                for (int i = 0; i < knotList.Count; i++)
                {
                    path.Doubles.Add(knotList[i]);
                }
            }

            /// <summary>
            /// Indexed by piece count 1 to 3; entry 0 is never used, because at least one piece is
            /// always made.
            /// </summary>
            private static readonly double[][] arcKnots = new double[][]
            {
                null,
                new double[] { 0, 0, 0, 1, 1, 1 },
                new double[] { 0, 0, 0, 1, 1, 2, 2, 2 },
                new double[] { 0, 0, 0, 1, 1, 2, 2, 3, 3, 3 },
            };

            /// <summary>
            /// Control point counts per piece count, matching 2n + 1. Entry 0 is never used.
            /// </summary>
            private static readonly int[][] arcPointCounts = new int[][]
            {
                null,
                new int[] { 3 },
                new int[] { 5 },
                new int[] { 7 },
            };
        }

        #endregion

        #region DividedBSpline2DToPolyline

        /// <summary>
        /// Turns a B-spline centerline into a wide outline. It samples the curve at evenly spaced
        /// parameters, offsets each sample to both sides by a linearly varying half-width, fits a
        /// cubic spline through each side, and joins the two sides into one outline or, when
        /// closed, into two separate rings.
        /// </summary>
        [Obsolete("Unused? Maybe replaced by WidePolyline2DSplineDrawable?")]
        internal class SplineWidePolylineBuilder
        {
            /// <summary>
            /// Builder for the side offset along (-y, x) of the unit tangent.
            /// </summary>
            private Path4D.Builder polyPath;
            /// <summary>
            /// Builder for the opposite side, which is reversed onto polyPath for an open outline.
            /// </summary>
            private Path4D.Builder secondAxisPath;
            private double lastWidth;
            private GraphicsConfig graphicsConfig;
            private bool closeShape;
            private BSplineCurve2DLL spline;
            private BSplineD functionDerivatives;
            private int degree;
            private List<Point2D> controlPoints;
            private List<double> knots;
            /// <summary>
            /// Scratch arrays refilled on every GetPoint call: degree + 1 basis values, and rows
            /// for the zeroth and first derivatives.
            /// </summary>
            private double[] basisFunctions;
            private double[,] derivativeBasisFunctions;
            /// <summary>
            /// Initial value of lastWidth before any width has been recorded.
            /// </summary>
            private const double noWidthExistent = -1.7976931348623157E+308;

            /// <summary>
            /// Empty control points return the shared empty path. Otherwise the spline data is
            /// copied into fields for GetPoint, both sides are sampled and fitted, and the two
            /// paths are joined. The fields are overwritten on each call.
            /// </summary>
            internal Path4D CreatePath(
                BSplineCurve2DLL spline,
                GraphicsConfig graphicsConfig,
                bool closed,
                double startWidth,
                double endWidth)
            {
                int controlPointCount = spline.ControlPoints.Count;

                if (controlPointCount == 0)
                {
                    return emptyPath;
                }

                this.spline = spline;
                degree = spline.Degree;
                knots = new List<double>(spline.Knots);
                controlPoints = new List<Point2D>(spline.ControlPoints);
                basisFunctions = new double[degree + 1];
                derivativeBasisFunctions = new double[1 + 1, degree + 1];
                functionDerivatives = new BSplineD(degree, knots);
                lastWidth = noWidthExistent;
                this.graphicsConfig = graphicsConfig;
                closeShape = closed;
                polyPath = new Path4D.Builder(
                    spline.ControlPoints.Count + 2, spline.ControlPoints.Count, 0, spline.ControlPoints.Count);
                secondAxisPath = new Path4D.Builder(
                    spline.ControlPoints.Count + 2, spline.ControlPoints.Count, 0, spline.ControlPoints.Count);

                // Twice as many samples as control points. With 4 control points there are 8
                // samples spaced (end − start) / 7 apart in parameter.
                int slices = spline.ControlPoints.Count * 2;
                LinkedListNode<double> firstKnot = spline.Knots.First;
                LinkedListNode<double> lastKnot = spline.Knots.Last;

                // Skipping degree knots at each end gives the parameter range the curve is defined
                // on. For degree 3 with knots 0,0,0,0,1,2,2,2,2, the range is 0 to 2.
                for (int i = 0; i < spline.Degree; i++)
                {
                    firstKnot = firstKnot.Next;
                    lastKnot = lastKnot.Previous;
                }

                double start = firstKnot.Value;
                double end = lastKnot.Value;
                double lengthBetweenSlices = (end - start) / (slices - 1);
                double width = endWidth - startWidth;
                double widthBetweenSlices = width / (slices - 1);

                var firstNormals = new List<Point3D>(slices);
                var secondNormals = new List<Point3D>(slices);
                for (int i = 0; i != slices; ++i)
                {
                    double paramT = start + lengthBetweenSlices * i;
                    var basePoint = GetPoint(paramT, out Vector2D derivD1);
                    var dirD1 = derivD1.GetUnit();
                    var rightVector = new Vector2D(-dirD1.Y, dirD1.X);
                    // The offset is half the interpolated width. For widths 1 to 3 over 8 samples,
                    // the step is 2/7, and sample 7 sits 0.5 · (1 + 2) = 1.5 from the curve.
                    double offset = 0.5 * (startWidth + i * widthBetweenSlices);
                    firstNormals.Add((Point3D)(basePoint + offset * rightVector));
                    secondNormals.Add((Point3D)(basePoint - offset * rightVector));
                }

                // End tangents for the fit come from points a fifth of a sample step inside each
                // end, compared with the first and last samples of each side.
                double endFactor = 5;
                double neighborT = start + lengthBetweenSlices / endFactor;
                var neighborBasePoint = GetPoint(neighborT, out Vector2D neighborDeriv);
                var neighborDir = neighborDeriv.GetUnit();
                var neighborRightVector = new Vector2D(-neighborDir.Y, neighborDir.X);
                double neighborOffset = 0.5 * (startWidth + widthBetweenSlices / endFactor);
                double recentPathExtreme = end - lengthBetweenSlices / endFactor;
                var head = (Point3D)(neighborBasePoint + neighborOffset * neighborRightVector);
                var headStepSecond = (Point3D)(neighborBasePoint - neighborOffset * neighborRightVector);
                var neighborBaseEnd = GetPoint(recentPathExtreme, out Vector2D neighborEndDeriv);
                var neighborEndDir = neighborEndDeriv.GetUnit();
                var neighborEndRightVector = new Vector2D(-neighborEndDir.Y, neighborEndDir.X);
                double neighborEndOffset = 0.5 * (endWidth - widthBetweenSlices / endFactor);
                var startConvex = (Point3D)(neighborBaseEnd + neighborEndOffset * neighborEndRightVector);
                var headConvex = (Point3D)(neighborBaseEnd - neighborEndOffset * neighborEndRightVector);
                Vector3D startArcVectorFirst = head - firstNormals[0];
                var startTangentNormalFirst = startArcVectorFirst.GetUnit();
                Vector3D startArcVectorSecond = headStepSecond - secondNormals[0];
                var headTangentNormalSecond = startArcVectorSecond.GetUnit();
                Vector3D endArcVectorFirst = firstNormals[firstNormals.Count - 1] - startConvex;
                var endTangentNormalFirst = endArcVectorFirst.GetUnit();
                Vector3D endArcVectorSecond = secondNormals[secondNormals.Count - 1] - headConvex;
                var endTangentNormalSecond = endArcVectorSecond.GetUnit();

                BSplineCurve3D tangentPiFirst = DxfSpline.InterpolateFitPoints(
                    KnotParameterization.Chord,
                    firstNormals,
                    startTangentNormalFirst,
                    endTangentNormalFirst);
                // The path starts on the first control point, which AddBSpline then skips.
                polyPath.MoveTo((Vector4D)tangentPiFirst.ControlPoints[0]);
                WidePolylinePathWriter.AddBSpline(polyPath, tangentPiFirst.ControlPoints, tangentPiFirst.Knots);

                BSplineCurve3D tangentPiSecond = DxfSpline.InterpolateFitPoints(
                    KnotParameterization.Chord,
                    secondNormals,
                    headTangentNormalSecond,
                    endTangentNormalSecond);
                secondAxisPath.MoveTo((Vector4D)tangentPiSecond.ControlPoints[0]);
                WidePolylinePathWriter.AddBSpline(secondAxisPath, tangentPiSecond.ControlPoints, tangentPiSecond.Knots);
                // A closed spline gives two separate rings. An open one gives one outline running
                // out along one side and back along the other.
                return JoinPaths(polyPath, secondAxisPath, closed);
            }

            /// <summary>
            /// For a closed outline, each side is closed on its own and both are appended when each
            /// has more than two segment types. If only one side has more than two, only that side
            /// is returned; if neither does, the shared empty path is returned. For an open
            /// outline, secondAxisPath is reversed onto polyPath as in AppendReversed, joined by a
            /// line to form the end cap, and closed to form the start cap.
            /// </summary>
            internal static Path4D JoinPaths(Path4D.Builder polyPath, Path4D.Builder secondAxisPath, bool connectTwoDirections)
            {
                if (connectTwoDirections)
                {
                    polyPath.Close();
                    secondAxisPath.Close();
                    if (polyPath.SegmentTypes.Count > 2)
                    {
                        Path4D constantWidthPath = polyPath.GetPath();
                        if (secondAxisPath.SegmentTypes.Count > 2)
                        {
                            polyPath.Append(secondAxisPath);
                        }
                        return polyPath.GetPath();
                    }
                    if (secondAxisPath.SegmentTypes.Count > 2)
                    {
                        return secondAxisPath.GetPath();
                    }
                    return emptyPath;
                }
                int i = secondAxisPath.Points.Count - 1;
                int j = secondAxisPath.Ints.Count - 1;
                int k = secondAxisPath.Doubles.Count - 1;

                // Reversal ends on the point of segment 0, so that segment must be a move. Any
                // other first segment throws.
                if (secondAxisPath.SegmentTypes[0] != PathSegmentType.Move)
                    throw new Exception("Start of an path is expected as first segment type but was " + secondAxisPath.SegmentTypes[0] + " instead.");
                polyPath.LineTo(secondAxisPath.Points[i]);
                i--;
                for (int l = secondAxisPath.SegmentTypes.Count - 1; l > 0; l--)
                {
                    PathSegmentType type = secondAxisPath.SegmentTypes[l];
                    switch (type)
                    {
                        case PathSegmentType.Line:
                            polyPath.LineTo(secondAxisPath.Points[i]);
                            i--;
                            break;
                        case PathSegmentType.BSpline:
                            polyPath.SegmentTypes.Add(PathSegmentType.BSpline);
                            int splinePointCount = secondAxisPath.Ints[j];
                            j--;
                            polyPath.Ints.Add(splinePointCount);
                            for (int m = 1; m < splinePointCount; m++)
                            {
                                polyPath.Points.Add(secondAxisPath.Points[i]);
                                i--;
                            }

                            const int stepsToFirstKnot = 2;
                            double splineFirstKnot = secondAxisPath.Doubles[k - (splinePointCount + stepsToFirstKnot)];
                            double splineLastKnot = secondAxisPath.Doubles[k];
                            double splineKnotSum = splineFirstKnot + splineLastKnot;
                            for (int n = (splinePointCount + stepsToFirstKnot + 1) - 1; n >= 0; n--)
                            {
                                polyPath.Doubles.Add(splineKnotSum - secondAxisPath.Doubles[k]);
                                k--;
                            }
                            break;
                        case PathSegmentType.NURBS:
                            polyPath.SegmentTypes.Add(PathSegmentType.NURBS);
                            int nurbsPointCount = secondAxisPath.Ints[j];
                            j--;
                            polyPath.Ints.Add(nurbsPointCount);
                            for (int p = 1; p < nurbsPointCount; p++)
                            {
                                polyPath.Points.Add(secondAxisPath.Points[i]);
                                i--;
                            }

                            const int stepsToFirstKnotNurbs = 3;
                            double nurbsFirstKnot = secondAxisPath.Doubles[k - (nurbsPointCount + stepsToFirstKnotNurbs)];
                            double nurbsLastKnot = secondAxisPath.Doubles[k];
                            double nurbsKnotSum = nurbsFirstKnot + nurbsLastKnot;
                            for (int q = (nurbsPointCount + stepsToFirstKnotNurbs + 1) - 1; q >= 0; q--)
                            {
                                polyPath.Doubles.Add(nurbsKnotSum - secondAxisPath.Doubles[k]);
                                k--;
                            }
                            break;
                        default:
                            throw new Exception("Unexpected path segment type " + secondAxisPath.SegmentTypes[l]);
                    }
                }
                polyPath.Close();
                return polyPath.GetPath();
            }

            /// <summary>
            /// Evaluates the curve point at paramT and its first derivative from the degree + 1
            /// basis functions of the knot span holding paramT. It relies on the knots, degree,
            /// control points and scratch arrays set by CreatePath.
            /// </summary>
            private Point2D GetPoint(double paramT, out Vector2D derivD1)
            {
                Vector2D point = Vector2D.Zero;
                int uIndex = BSplineUtilD.GetKnotSpanIndex(paramT, knots, degree);
                BSplineUtilD.EvaluateBasisFunctions(uIndex, paramT, degree, knots, basisFunctions);
                // The span index minus the degree is the first of the degree + 1 control points
                // that influence this span.
                int cpIndex = uIndex - degree;
                for (int j = 0; j != degree + 1; ++j)
                {
                    var basisFunction = basisFunctions[j];
                    var cp = controlPoints[cpIndex];
                    point.X += basisFunction * cp.X;
                    point.Y += basisFunction * cp.Y;
                    ++cpIndex;
                }

                functionDerivatives.GetDerivativesBasisFunctions(
                    uIndex, 
                    paramT, 
                    1, 
                    derivativeBasisFunctions);
                derivD1 = Vector2D.Zero;
                for (int j = 0; j <= degree; ++j)
                {
                    // Row 1 of the derivative table holds the first derivatives of the basis
                    // functions. They weight the same control points as the point sum.
                    derivD1 += (Vector2D)controlPoints[uIndex - degree + j] * derivativeBasisFunctions[1, j];
                }

                return (Point2D)point;
            }
        }

        #endregion

        #region Point2D2N conversions

        /// <summary>
        /// Produces polylines whose points carry start and end normals but no widths. It uses the
        /// same segment walk and chord approximation as the wide builder, without a minimum chord
        /// count.
        /// </summary>
        public static class NormalPolylineBuilder
        {
            /// <summary>
            /// Follows the same rules as the wide CreatePolyline: start points per segment, the
            /// last vertex appended when open, a closing segment back to vertex 0 when closed, and
            /// an empty polyline for empty input.
            /// </summary>
            internal static Polyline2D2N CreatePolyline(
                IVertex2DCollection vertices,
                GraphicsConfig graphicsConfig,
                bool closed)
            {
                int count = vertices.Count;

                if (count == 0)
                {
                    return new Polyline2D2N(0);
                }

                IVertex2D previousVertex = vertices.GetIVertex2D(0);

                var currentPolyline = new Polyline2D2N(count, closed);

                for (int i = 1; i < count; i++)
                {
                    IVertex2D currentVertex = vertices.GetIVertex2D(i);
                    ProcessSegment(graphicsConfig, currentPolyline, previousVertex, currentVertex);
                    previousVertex = currentVertex;
                }

                if (closed)
                {
                    ProcessSegment(
                        graphicsConfig,
                        currentPolyline,
                        previousVertex,
                        vertices.GetIVertex2D(0));
                }
                else
                {
                    // The final point of an open polyline has no following segment, so no normals
                    // are set on it.
                    var point = new Point2D2N(previousVertex.Position);
                    currentPolyline.Add(point);
                }

                return currentPolyline;
            }

            /// <summary>
            /// Coincident end points add nothing. Otherwise the bulge test picks a straight or arc
            /// segment.
            /// </summary>
            private static void ProcessSegment(
                GraphicsConfig graphicsConfig,
                Polyline2D2N polyline,
                IVertex2D v1,
                IVertex2D v2)
            {
                if (v1.Position != v2.Position)
                {
                    if (DxfVertex2D.IsBulgeApproximatelyZero(v1.Bulge))
                    {
                        AddLine(polyline, v1, v2);
                    }
                    else
                    {
                        AddArc(graphicsConfig, polyline, v1, v2);
                    }
                }
            }

            /// <summary>
            /// Adds the start point with the left-hand unit perpendicular as both normals. For
            /// direction (0,2) that normal is (-1,0).
            /// </summary>
            private static void AddLine(Polyline2D2N polylinePoints, IVertex2D v1, IVertex2D v2)
            {
                Vector2D dir = v2.Position - v1.Position;
                var point = new Point2D2N(v1.Position);
                point.StartNormal = new Vector2D(-dir.Y, dir.X).GetUnit();
                point.EndNormal = point.StartNormal;
                polylinePoints.Add(point);
            }

            /// <summary>
            /// Adds the recomputed arc start and interpolated chord points with left-hand radial
            /// normals. Each point's end normal is set to its successor's start normal, and the
            /// last one uses the exact end angle. It returns the chord vector from v1 to v2.
            /// </summary>
            private static Vector2D AddArc(
                GraphicsConfig graphicsConfig,
                Polyline2D2N polyline,
                IVertex2D v1,
                IVertex2D v2)
            {
                Vector2D v1P2 = v2.Position - v1.Position;
                double v1v2Length = v1P2.GetLength();
                double angleV1v2 = 4.0 * Math.Atan(v1.Bulge);
                double centerV1v2Length = v1v2Length / (2.0 * Math.Abs(Math.Sin(angleV1v2 * 0.5)));
                Vector2D unitV1V2 = v1P2;
                unitV1V2.Normalize();
                double sign = Math.Sign(v1.Bulge);
                Vector2D l = new Vector2D(-unitV1V2.Y, unitV1V2.X) * sign;
                Point2D center = (Point2D)(((Vector2D)v2.Position + (Vector2D)v1.Position) * 0.5) + l * Math.Cos(angleV1v2 * 0.5) * centerV1v2Length;
                Vector2D centerStart = v1.Position - center;
                double startAngle = Math.Atan2(centerStart.Y, centerStart.X);
                Vector2D centerEnd = v2.Position - center;
                double endAngle = Math.Atan2(centerEnd.Y, centerEnd.X);
                double currentAngle = startAngle;
                double angleRange = sign * TwoPi / graphicsConfig.NoOfArcLineSegments;
                while (endAngle < startAngle)
                {
                    endAngle += TwoPi;
                }
                double angleStep;
                if (v1.Bulge < 0)
                {
                    angleStep = Math.Abs((TwoPi - (endAngle - startAngle)) / angleRange);
                }
                else
                {
                    angleStep = Math.Abs(endAngle - startAngle) / angleRange;
                }

                // The count is rounded up from sweep divided by step, without any minimum. A
                // semicircle with 32 configured segments gives 16 chords.
                int nSegments = (int)Math.Ceiling(angleStep);
                double cosCurrentAngle = Math.Cos(currentAngle);
                double sinCurrentAngle = Math.Sin(currentAngle);
                var previousPoint = new Point2D2N(
                    center + new Vector2D(cosCurrentAngle * centerV1v2Length, sinCurrentAngle * centerV1v2Length));
                previousPoint.StartNormal = -sign * new Vector2D(cosCurrentAngle, sinCurrentAngle);
                polyline.Add(previousPoint);
                currentAngle += angleRange;
                for (int j = 1; j < nSegments; j++)
                {
                    cosCurrentAngle = Math.Cos(currentAngle);
                    sinCurrentAngle = Math.Sin(currentAngle);
                    Vector2D normVec = -sign * new Vector2D(cosCurrentAngle, sinCurrentAngle);
                    previousPoint.EndNormal = normVec;
                    var point = new Point2D2N(
                        center + new Vector2D(cosCurrentAngle * centerV1v2Length, sinCurrentAngle * centerV1v2Length));
                    point.IsInterpolatedPoint = true;
                    point.StartNormal = normVec;
                    polyline.Add(point);
                    currentAngle += angleRange;
                    previousPoint = point;
                }
                previousPoint.EndNormal = -sign * new Vector2D(Math.Cos(endAngle), Math.Sin(endAngle));
                return v1P2;
            }
        }

        #endregion

        /// <summary>
        /// One straight wide segment as four corners. In WidePolylinePathWriter the left corners
        /// lie half the width to the left of travel and the right corners to the right. Start and
        /// end refer to the segment's first and second vertex.
        /// </summary>
        internal class WidthQuad
        {
            private Point2D p1;
            private Point2D p2;
            private Point2D p3;
            private Point2D p4;

            public WidthQuad(Point2D p1, Point2D p2, Point2D p3, Point2D p4)
            {
                this.p1 = p1;
                this.p2 = p2;
                this.p3 = p3;
                this.p4 = p4;
            }

            public Point2D StartLeft
            {
                get { return p1; }
                set { p1 = value; }
            }

            public Point2D EndLeft
            {
                get { return p2; }
                set { p2 = value; }
            }

            public Point2D StartRight
            {
                get { return p3; }
                set { p3 = value; }
            }

            public Point2D EndRight
            {
                get { return p4; }
                set { p4 = value; }
            }

            public Ray2D LeftEdgeRay
            {
                get
                {
                    return new Ray2D(p1, p2 - p1);
                }
            }

            public Ray2D LeftEdgeReverseRay
            {
                get
                {
                    return new Ray2D(p2, p1 - p2);
                }
            }

            public Ray2D RightEdgeRay
            {
                get
                {
                    return new Ray2D(p3, p4 - p3);
                }
            }

            public Ray2D RightEdgeReverseRay
            {
                get
                {
                    return new Ray2D(p4, p3 - p4);
                }
            }

            /// <summary>
            /// These lines run through the edge's start corner in the edge's direction. JoinQuads
            /// intersects them to find mitre corners, so they are treated as unbounded rather than
            /// as segments.
            /// </summary>
            public Line2D LeftEdgeLine
            {
                get
                {
                    return new Line2D(p1, p2 - p1);
                }
            }

            public Line2D RightEdgeLine
            {
                get
                {
                    return new Line2D(p3, p4 - p3);
                }
            }
        }

        /// <summary>
        /// Kind of the last piece WidePolylinePathWriter emitted: nothing yet, a plain zero-width
        /// stroke, or a widened quad or arc outline.
        /// </summary>
        internal enum StrokeState
        {
            None,
            Line,
            Quad
        }
    }
}
