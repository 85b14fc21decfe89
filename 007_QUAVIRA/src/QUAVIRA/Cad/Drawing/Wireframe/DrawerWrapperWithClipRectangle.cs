/*
 * Sits between a caller and another IDrawer2D, cutting geometry to the region held by a
 * BlinnClipper2D before handing it on. Each geometric method follows the same pattern: flatten or
 * wrap the input as polylines, ask the clipper for pieces plus a flag that says whether anything
 * was cut, and forward either the pieces or, when nothing was cut, the caller's original input.
 * Entity brackets and colour or line weight settings go through unchanged. The config, inner
 * drawer and clipper are shared fields that the properties can replace between calls.
 */
using System.Collections.Generic;

namespace QUAVIRA.Cad.Drawing.Wireframe
{
    public class DrawerWrapperWithClipRectangle : IDrawer2D
    {
        /// <summary>
        /// Stores the three references as given, with no null checks; every later call depends on
        /// drawer and clipper being set.
        /// </summary>
        public DrawerWrapperWithClipRectangle(GraphicsConfig graphicsConfig, IDrawer2D drawer,
            QUAVIRA.Math.Geometry.BlinnClipper2D clipper)
        {
            this.graphicsConfig = graphicsConfig;
            this.drawer = drawer;
            this.clipper = clipper;
        }

        public GraphicsConfig GraphicsConfig
        {
            get => graphicsConfig;
            set => graphicsConfig = value;
        }

        public IDrawer2D Drawer
        {
            get => drawer;
            set => drawer = value;
        }

        public QUAVIRA.Math.Geometry.BlinnClipper2D Clipper
        {
            get => clipper;
            set => clipper = value;
        }

        public void BeginEntity(IEntityDrawableInstance entityDrawableInstance)
        {
            drawer.BeginEntity(entityDrawableInstance);
        }

        public void EndEntity()
        {
            drawer.EndEntity();
        }

        public void DrawDot(Math.Point2D position)
        {
            // A dot is kept only when its position lies inside the clipper; otherwise the call
            // does nothing.
            if (clipper.IsInside(position))
                drawer.DrawDot(position);
        }

        public void DrawFlatBezierPath(QUAVIRA.Math.Geometry.IShape4D shape, QUAVIRA.Math.Matrix4D transform)
        {
            // The shape is flattened with ShapeFlattenEpsilon so the clipper works on straight
            // polylines; the flattened result is drawn only if clipping actually cut something.
            var polylines = QUAVIRA.Math.Geometry.ShapeTool.GetFlattened(shape.ToShape2D(transform), graphicsConfig.ShapeFlattenEpsilon);
            if (shape.IsFilled)
            {
                var newPolylines = new List<IList<Math.Point2D>>();
                bool clipped = false;
                foreach (QUAVIRA.Math.Geometry.Polyline2D polyline in polylines)
                {
                    // The second argument to Clip is true in this filled branch and false in the
                    // outline branch below; unclipped polylines are kept as they are.
                    var newPolylinesPart = clipper.Clip(polyline, true, out var partClipped);
                    if (partClipped)
                    {
                        newPolylines.AddRange(newPolylinesPart);
                        clipped = true;
                    }
                    else
                        newPolylines.Add(polyline);
                }

                // Once any part is cut, the whole shape is sent as a filled path of polylines with
                // Winding fill; with no cut the original curved shape goes through, so the inner
                // drawer can flatten it itself.
                if (clipped)
                    drawer.FillPath(newPolylines, QUAVIRA.Math.Geometry.FillMode.Winding);
                else
                    drawer.DrawFlatBezierPath(shape, transform);
            }
            else
            {
                var newPolylines = new List<QUAVIRA.Math.Geometry.Polyline2D>();
                bool clipped = false;
                foreach (QUAVIRA.Math.Geometry.Polyline2D polyline in polylines)
                {
                    var newPolylinesPart = clipper.Clip(polyline, false, out var partClipped);
                    if (partClipped)
                    {
                        newPolylines.AddRange(newPolylinesPart);
                        clipped = true;
                    }
                    else
                        newPolylines.Add(polyline);
                }
                if (clipped)
                {
                    // Each clipped piece is drawn as its own line strip and keeps its own Closed
                    // flag.
                    foreach (var polyline in newPolylines)
                        drawer.DrawLines(polyline, polyline.Closed);
                }
                else
                    drawer.DrawFlatBezierPath(shape, transform);
            }
        }

        public void DrawImage(Cad.Model.Entities.DxfRasterImage rasterImage,
            IList<QUAVIRA.Math.Geometry.Polygon2D> clipRegion, Math.Matrix4D transform)
        {
            // When the clip region clips away to nothing, the image is not drawn at all.
            var newClipRegion = ClipAgainstRectangle(clipRegion);
            if (newClipRegion.Count > 0)
                drawer.DrawImage(rasterImage, newClipRegion, transform);
        }

        public void DrawLine(Math.Point2D p0, Math.Point2D p1)
        {
            // A null result means the segment lies wholly outside, so nothing is drawn.
            var clippedSegmentNullable = clipper.Clip(new QUAVIRA.Math.Geometry.Segment2D(p0, p1));
            if (clippedSegmentNullable.HasValue)
            {
                var clippedSegment = clippedSegmentNullable.Value;
                drawer.DrawLine(clippedSegment.Start, clippedSegment.End);
            }
        }

        public void DrawLines(IList<Math.Point2D> points, bool closed)
        {
            var clippedLines = clipper.Clip(new QUAVIRA.Math.Geometry.Polyline2D(closed, points), out bool clipped);
            if (clipped)
            {
                // Clipped with a null or empty result means nothing of the polyline is visible, so
                // nothing is drawn.
                if (clippedLines != null && clippedLines.Count > 0)
                {
                    for (int i = 0, c = clippedLines.Count; i < c; ++i)
                    {
                        QUAVIRA.Math.Geometry.Polyline2D polyline = clippedLines[i];
                        drawer.DrawLines(polyline, polyline.Closed);
                    }
                }
            }
            else
                drawer.DrawLines(points, closed);
        }

        public void DrawScalableImage(IBitmapProvider bitmapProvider, Math.Size2D size,
            IList<QUAVIRA.Math.Geometry.Polygon2D> clipRegion, Math.Matrix4D transform)
        {
            // Same handling as DrawImage: the region is clipped first and the image is skipped
            // when no polygon is left.
            var newClipRegion = ClipAgainstRectangle(clipRegion);
            if (newClipRegion.Count > 0)
                drawer.DrawScalableImage(bitmapProvider, size, newClipRegion, transform);
        }

        /// <summary>
        /// Returns the input list itself when no polygon was cut; otherwise it builds a new list of
        /// Polygon2D. Example: two polygons, one fully inside and one split into two pieces, give a
        /// new list of three polygons.
        /// </summary>
        private IList<QUAVIRA.Math.Geometry.Polygon2D> ClipAgainstRectangle(IList<QUAVIRA.Math.Geometry.Polygon2D> polygons)
        {
            var newPolygons = new List<IList<Math.Point2D>>();
            bool clipped = false;
            foreach (QUAVIRA.Math.Geometry.Polygon2D polygon in polygons)
            {
                var newPolygonsPart = clipper.Clip(new QUAVIRA.Math.Geometry.Polyline2D(true, polygon), true, out bool partClipped);
                if (partClipped)
                {
                    newPolygons.AddRange(newPolygonsPart);
                    clipped = true;
                }
                else
                    newPolygons.Add(polygon);
            }
            var newClipRegion = polygons;
            if (clipped)
            {
                newClipRegion = new List<QUAVIRA.Math.Geometry.Polygon2D>(newPolygons.Count);
                foreach (var pointsList in newPolygons)
                {
                    // Untouched input polygons are already Polygon2D and are reused; other point
                    // lists from the clipper are wrapped in a new Polygon2D.
                    if (pointsList is not Math.Geometry.Polygon2D polygon)
                        polygon = new QUAVIRA.Math.Geometry.Polygon2D(pointsList);
                    newClipRegion.Add(polygon);
                }
            }
            return newClipRegion;
        }

        public void FillLines(IList<Math.Point2D> points)
        {
            // The points are treated as a closed outline, since a filled area needs one.
            var clippedPolylines = clipper.Clip(new QUAVIRA.Math.Geometry.Polyline2D(true, points),
                true, out bool clipped);
            if (clipped)
            {
                // A cut with a null or empty result leaves nothing to fill.
                if (clippedPolylines != null && clippedPolylines.Count > 0)
                {
                    for (int i = 0, c = clippedPolylines.Count; i < c; ++i)
                    {
                        QUAVIRA.Math.Geometry.Polyline2D polyline = clippedPolylines[i];
                        drawer.FillLines(polyline);
                    }
                }
            }
            else
                drawer.FillLines(points);
        }

        public void FillPath(IList<IList<Math.Point2D>> path, QUAVIRA.Math.Geometry.FillMode fillMode)
        {
            // Each sub-path is closed and clipped on its own, and the caller's fill mode is kept
            // for the result.
            var newPath = new List<IList<Math.Point2D>>();
            bool clipped = false;
            foreach (var list in path)
            {
                var clippedPolylines = clipper.Clip(new QUAVIRA.Math.Geometry.Polyline2D(true,
                    list), true, out bool sublistClipped);
                if (sublistClipped)
                {
                    newPath.AddRange(clippedPolylines);
                    clipped = true;
                }
                else
                    newPath.Add(list);
            }
            // When no sub-path was cut, the caller's original path is forwarded instead of the
            // rebuilt copy.
            if (clipped)
                drawer.FillPath(newPath, fillMode);
            else
                drawer.FillPath(path, fillMode);
        }

        /// <summary>
        /// Colour and line weight are state on the inner drawer; clipping does not change them.
        /// </summary>
        public void Set(QUAVIRA.Drawing.ArgbColor color, short lineWeight)
        {
            drawer.Set(color, lineWeight);
        }

        public void SetColor(QUAVIRA.Drawing.ArgbColor color)
        {
            drawer.SetColor(color);
        }

        public void SetColorWithoutBackColorCorrection(QUAVIRA.Drawing.ArgbColor color)
        {
            drawer.SetColorWithoutBackColorCorrection(color);
        }

        public void SetLineWeight(short lineWeight)
        {
            drawer.SetLineWeight(lineWeight);
        }

        private GraphicsConfig graphicsConfig;
        private IDrawer2D drawer;
        private QUAVIRA.Math.Geometry.BlinnClipper2D clipper;
    }
}
