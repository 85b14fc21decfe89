/*
 * Wraps a Path4D so it can be drawn, bounded, clipped and transformed as a drawable. Every
 * operation flattens the path through Path4D.Render and passes it three callbacks: one when a
 * subpath starts, one when a subpath closes, and one for each vertex. The methods differ only in
 * what they collect in those callbacks. The fill flag decides how loops are treated: when set,
 * closed loops become a filled region; when clear, every subpath becomes line strips. Draw's clip
 * test reads the Bounds that CalculateBounds stores.
 */
using System.Collections.Generic;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Drawing.Wireframe;

/// <summary>
/// Represents a 2d path.
/// </summary>
public class PathDrawable : Drawable, IDrawable2D
{
    /// <summary>
    /// Construct a new empty PathDrawable.
    /// </summary>
    public PathDrawable()
    { }

    /// <summary>
    /// Constructs a new PathDrawable.
    /// </summary>
    /// <param name="path">The path represented by this PathDrawable.</param>
    public PathDrawable(
        Path4D path)
    {
        // fill stays false and fillMode keeps its Winding default, so this path is drawn as lines.
        this.path = path;
    }

    /// <summary>
    /// Constructs a new PathDrawable.
    /// </summary>
    /// <param name="path">The path represented by this PathDrawable.</param>
    /// <param name="fill">Whether the path should be drawn as a region (true) or as lines (false).</param>
    public PathDrawable(
        Path4D path,
        bool fill)
    {
        this.path = path;
        this.fill = fill;
    }

    /// <summary>
    /// Constructs a new PathDrawable.
    /// </summary>
    /// <param name="path">The path represented by this PathDrawable.</param>
    /// <param name="fill">Whether the path should be drawn as a region (true) or as lines (false).</param>
    /// <param name="fillMode">The fill mode used when the path intersects itself.</param>
    public PathDrawable(
        Path4D path,
        bool fill,
        FillMode fillMode)
    {
        this.path = path;
        this.fill = fill;
        this.fillMode = fillMode;
    }

    /// <summary>
    /// The path that this object draws.
    /// </summary>
    public Path4D Path
    {
        get { return path; }
        set { path = value; }
    }

    /// <summary>
    /// When true, the path constitutes a closed contour and should be
    /// drawn as a region; otherwise, it should be drawn as a line.
    /// </summary>
    public bool Fill
    {
        get { return fill; }
        set { fill = value; }
    }

    /// <summary>
    /// The appropriate FillMode when there are self-intersections in the path.
    /// </summary>
    public FillMode FillMode
    {
        get { return fillMode; }
        set { fillMode = value;  }
    }

    /// <summary>
    /// Calculates the bounds in the OCS.
    /// </summary>
    /// <param name="drawContext">Drawing context, containing needed transformations and such.</param>
    public override void CalculateBounds(DrawableDrawContext drawContext)
    {
        // Computes only while no Bounds is stored, so later calls reuse the stored value.
        if (Bounds == null)
        {
            QUAVIRA.Math.Bounds3D bounds = new QUAVIRA.Math.Bounds3D();
            // This overload takes no transform, so the points stay in the path's own coordinates.
            // The start and close callbacks do nothing; only the vertices feed bounds.Update.
            path.Render(
                drawContext.Config.ShapeFlattenEpsilon,
                false,
                delegate ()
                { },
                delegate ()
                { },
                bounds.Update,
                drawContext.MemoryManager);
            Bounds = bounds;
        }
    }

    /// <summary>
    /// Draws itself.
    /// </summary>
    /// <param name="drawContext">The draw context.</param>
    /// <param name="drawer">The client's drawer.</param>
    /// <param name="skipClipTest">Can be set to true by the client when it has pre-clipped the Drawable and knows that the clip region will completely fit within it and thus doesn't need to be retested.</param>
    public override void Draw(DrawableDrawContext drawContext, IDrawer2D drawer, bool skipClipTest)
    {
        // The path is drawn unless its Bounds, mapped by OcsToClipTransform, lie entirely outside
        // the clip square. A set skipClipTest or a missing clip square bypasses the test.
        if (skipClipTest || drawContext.ClipSquare == null ||
            drawContext.ClipSquare.ClipTest(drawContext.OcsToClipTransform, Bounds)
            != InsideTestResult.Outside)
        {
            QUAVIRA.Math.Matrix4D transform = drawContext.Transform;
            // Solid line types go straight to the 2D drawer. Other line types go through
            // ComplexLineTypeRenderHelper, either in model space or in layout space.
            if (drawContext.LineType.Solid)
            {
                // Holds the vertices of the current subpath. All three callbacks share it, and the
                // close callback sets it back to null once that subpath is finished.
                System.Collections.Generic.IList<QUAVIRA.Math.Point2D> linearPoints = null;
                if (fill)
                {
                    IList<IList<QUAVIRA.Math.Point2D>> regionLoops = drawContext.AcquirePath2DList();
                    // Counts point lists that were acquired and are not yet released. This
                    // includes lists handed to regionLoops and a trailing open subpath. Example:
                    // two closed loops followed by an open subpath give start +1, start +1, start
                    // +1, so the count is 3 and ReleasePointList2D(3) frees them all at the end.
                    int nonLinearLoops = 0;
                    path.Render(
                        transform,
                        drawContext.Config.ShapeFlattenEpsilon,
                        true,
                        delegate ()
                        {
                            // A non-null list here means the previous subpath was never closed. It
                            // is not part of the filled region, so it is drawn as an open polyline
                            // and its list is released at once, which is why the count drops.
                            if (linearPoints != null)
                            {
                                if (linearPoints.Count > 0)
                                {
                                    drawer.DrawLines(linearPoints, false);
                                }
                                drawContext.ReleasePointList2D(1);
                                nonLinearLoops--;
                                linearPoints = null;
                            }
                            linearPoints = drawContext.AcquirePointList2D();
                            nonLinearLoops++;
                        },
                        delegate ()
                        {
                            // The closed loop now belongs to regionLoops. Nulling it keeps the
                            // next start callback from drawing or releasing it; its list is freed
                            // by the count at the end.
                            regionLoops.Add(linearPoints);
                            linearPoints = null;
                        },
                        v => linearPoints.Add((Point2D)v),
                        drawContext.MemoryManager);
                    // A subpath still open when rendering ends is drawn as an open polyline here.
                    // Its list is released by the final ReleasePointList2D call.
                    if (linearPoints != null)
                    {
                        if (linearPoints.Count > 0)
                        {
                            drawer.DrawLines(linearPoints, false);
                        }
                    }
                    if (regionLoops.Count > 0)
                    {
                        // All closed loops are filled in a single call, so fillMode decides how
                        // overlapping or nested loops combine.
                        drawer.FillPath(regionLoops, fillMode);
                    }
                    drawContext.ReleasePath2DList();
                    drawContext.ReleasePointList2D(nonLinearLoops);
                }
                else
                {
                    // In line mode every subpath is drawn as lines. The lists come from
                    // GetTemporaryPointList2D, so no count or release is kept.
                    path.Render(
                        transform,
                        drawContext.Config.ShapeFlattenEpsilon,
                        true,
                        delegate ()
                        {
                            // Flushes a previous subpath that was never closed. A closed one was
                            // already drawn and nulled by the close callback.
                            if (linearPoints != null && linearPoints.Count > 0)
                            {
                                drawer.DrawLines(linearPoints, false);
                            }
                            linearPoints = drawContext.GetTemporaryPointList2D();
                        },
                        delegate ()
                        {
                            // A closed subpath is drawn with true as the second argument, while
                            // the open flushes pass false.
                            if (linearPoints.Count > 0)
                            {
                                drawer.DrawLines(linearPoints, true);
                            }
                            linearPoints = null;
                        },
                        v => linearPoints.Add((Point2D)v),
                        drawContext.MemoryManager);
                    // Draws a trailing subpath that was started but never closed.
                    if (linearPoints != null && linearPoints.Count > 0)
                    {
                        drawer.DrawLines(linearPoints, false);
                    }
                }
            }
            else if (drawContext.RenderComplexLineTypesInModelSpace)
            {
                // This overload takes no transform, so the helper receives 3D points in the path's
                // own coordinates, flattened with RelativeShapeFlattenEpsilon.
                System.Collections.Generic.IList<QUAVIRA.Math.Point3D> linearPoints = null;
                path.Render(
                    drawContext.Config.RelativeShapeFlattenEpsilon,
                    false,
                    delegate ()
                    {
                        // On each new subpath, an unclosed previous one is handed to the helper as
                        // open (false) before a fresh temporary list replaces it.
                        if (linearPoints != null)
                        {
                            drawContext.ComplexLineTypeRenderHelper.Draw(drawContext, drawer, linearPoints, false, drawContext.LineType);
                        }
                        linearPoints = drawContext.GetTemporaryPointList3D();
                    },
                    delegate ()
                    {
                        drawContext.ComplexLineTypeRenderHelper.Draw(drawContext, drawer, linearPoints, true, drawContext.LineType);
                        linearPoints = null;
                    },
                    v => linearPoints.Add((Point3D)v),
                    drawContext.MemoryManager);
                if (linearPoints != null)
                {
                    drawContext.ComplexLineTypeRenderHelper.Draw(drawContext, drawer, linearPoints, false, drawContext.LineType);
                }
            }
            else
            {
                // Here vertices are mapped through OcsToLayoutCS before reaching the helper, and
                // every helper call gets an extra true argument.
                System.Collections.Generic.IList<QUAVIRA.Math.Point3D> linearPoints = null;
                path.Render(
                    drawContext.OcsToLayoutCS,
                    drawContext.Config.RelativeShapeFlattenEpsilon,
                    false,
                    delegate ()
                    {
                        if (linearPoints != null)
                        {
                            drawContext.ComplexLineTypeRenderHelper.Draw(drawContext, drawer, linearPoints, false, drawContext.LineType, true);
                        }
                        linearPoints = drawContext.GetTemporaryPointList3D();
                    },
                    delegate ()
                    {
                        drawContext.ComplexLineTypeRenderHelper.Draw(drawContext, drawer, linearPoints, true, drawContext.LineType, true);
                        linearPoints = null;
                    },
                    v => linearPoints.Add((Point3D)v),
                    drawContext.MemoryManager);
                if (linearPoints != null)
                {
                    drawContext.ComplexLineTypeRenderHelper.Draw(drawContext, drawer, linearPoints, false, drawContext.LineType, true);
                }
            }
            // The bounds overlay is drawn after the path, and only when the path passed the clip
            // test.
            if (drawContext.ShowDrawableBounds)
            {
                DrawBounds(drawContext, drawer);
            }
        }
    }

    /// <summary>
    /// Maps every flattened vertex through drawContext.Transform and extends the caller's bounds,
    /// keeping whatever they already hold. The stored Bounds are not read.
    /// </summary>
    public override void GetWorldBounds(
        DrawableDrawContext drawContext,
        QUAVIRA.Math.Bounds3D bounds,
        bool includeInvisibleDrawables)
    {
        QUAVIRA.Math.Matrix4D wht = drawContext.Transform;
        path.Render(
            wht,
            drawContext.Config.ShapeFlattenEpsilon,
            false,
            delegate ()
            { },
            delegate ()
            { },
            bounds.Update,
            drawContext.MemoryManager);
    }

    /// <summary>
    /// Returns this for Inside, OutsideDrawable.Singleton for Outside, and a DrawableList of
    /// clipped pieces for BothSides.
    /// </summary>
    public override InsideTestResult Clip(
        DrawableDrawContext drawContext,
        IClipper3D clipper,
        out IDrawable clippedDrawable)
    {
        // If there is no clipper, obviously don't clip.
        if (clipper == null)
        {
            clippedDrawable = this;
            return InsideTestResult.Inside;
        }

        InsideTestResult clipResult;
        DrawableList clippedOutput = new DrawableList();
        // Both flags start true and are cleared as evidence arrives. If the path has no polylines,
        // both stay true and the result is Inside.
        bool allInside = true;
        bool allOutside = true;

        // In fill mode a polyline is added to the list only by the close callback, so a subpath
        // that is never closed is dropped from the clip.
        if (fill)
        {
            // First convert to closed polylines.
            IList<Polyline3D> polylines = new List<Polyline3D>();
            Polyline3D currentPolyline = null;
            path.Render(
                drawContext.Config.RelativeShapeFlattenEpsilon,
                false,
                delegate ()
                {
                    currentPolyline = new Polyline3D();
                },
                delegate ()
                {
                    currentPolyline.Closed = true;
                    polylines.Add(currentPolyline);
                },
                v => currentPolyline.Add((Point3D)v),
                drawContext.MemoryManager);
            // Gather output next.
            List<IList<Point3D>> clippedParts = new List<IList<Point3D>>();
            foreach (Polyline3D polyline in polylines)
            {
                bool clipped;
                // A loop the clipper leaves untouched is kept whole; a clipped loop is replaced by
                // its pieces, which may be none.
                IList<IList<Point3D>> clippedPolygons = clipper.ClipPolygon(polyline, out clipped);
                if (clipped)
                {
                    allInside = false;
                    foreach (IList<Point3D> clippedPolygon in clippedPolygons)
                    {
                        clippedParts.Add(clippedPolygon);
                    }
                }
                else
                {
                    clippedParts.Add(polyline);
                }
            }
            // All surviving pieces form one region with the same fill and fillMode. Example: one
            // loop clipped away to zero pieces and one untouched loop give allInside false and one
            // part, so the result is BothSides.
            if (clippedParts.Count > 0)
            {
                allOutside = false;
                clippedOutput.Add(new PolygonRegionDrawable(clippedParts, fill, fillMode));
            }
        }
        else
        {
            // First convert to polylines.
            IList<Polyline3D> polylines = new List<Polyline3D>();
            // In line mode the polyline is added when the subpath starts, so open subpaths are
            // kept; the close callback only marks the polyline Closed.
            Polyline3D currentPolyline = null;
            path.Render(
                drawContext.Config.RelativeShapeFlattenEpsilon,
                false,
                delegate ()
                {
                    currentPolyline = new Polyline3D();
                    polylines.Add(currentPolyline);
                },
                delegate ()
                {
                    currentPolyline.Closed = true;
                },
                v => currentPolyline.Add((Point3D)v),
                drawContext.MemoryManager);
            foreach (Polyline3D polyline in polylines)
            {
                // Each polyline is clipped by its own ClippedPolylineDrawable, whose Clip result
                // drives the flags below.
                ClippedPolylineDrawable shapeDrawable =
                    new ClippedPolylineDrawable(new ClippedPolyline3D(polyline), new int[] { int.MaxValue });
                IDrawable clipped;
                // Results other than these three cases leave both flags and clippedOutput
                // unchanged.
                switch (shapeDrawable.Clip(drawContext, clipper, out clipped))
                {
                    case InsideTestResult.BothSides:
                        allInside = false;
                        allOutside = false;
                        clippedOutput.Add(clipped);
                        break;
                    case InsideTestResult.Inside:
                        clippedOutput.Add(shapeDrawable);
                        allOutside = false;
                        break;
                    case InsideTestResult.Outside:
                        allInside = false;
                        break;
                }
            }
        }
        // allInside is checked first, so when both flags remain true the result is Inside.
        if (allInside)
        {
            clipResult = InsideTestResult.Inside;
            clippedDrawable = this;
        }
        else if (allOutside)
        {
            clipResult = InsideTestResult.Outside;
            clippedDrawable = OutsideDrawable.Singleton;
        }
        else
        {
            clipResult = InsideTestResult.BothSides;
            clippedDrawable = clippedOutput;
        }
        return clipResult;
    }

    /// <summary>
    /// Clones the path before transforming it, so this drawable's path is not changed.
    /// </summary>
    public override IDrawable GetTransformed(QUAVIRA.Math.Matrix4D transform)
    {
        PathDrawable transformed = new PathDrawable { path = path.Clone() };
        transformed.path.Transform(transform);
        transformed.fill = fill;
        transformed.fillMode = fillMode;
        return transformed;
    }

    /// <summary>
    /// Copies the path through Clone, together with both flags, so the copy and the original do not
    /// share one Path4D instance.
    /// </summary>
    public override IDrawable CloneIfNeeded()
    {
        return new PathDrawable { path = path.Clone(), fill = fill, fillMode = fillMode };
    }

    /// <summary>
    /// Only fill mode is clipped here. With fill false both flags stay true, and the method returns
    /// Inside with this drawable.
    /// </summary>
    public InsideTestResult Clip(
        DrawableDrawContext drawContext,
        IClipper3D clipper,
        QUAVIRA.Math.Matrix4D toClipCs,
        out IDrawable2D clippedDrawable)
    {
        // If there is no clipper, obviously don't clip.
        if (clipper == null)
        {
            clippedDrawable = this;
            return InsideTestResult.Inside;
        }

        bool allInside = true;
        bool allOutside = true;
        List<IList<Point2D>> clippedPolygons = new List<IList<Point2D>>();
        if (fill)
        {
            // The bounds of the whole path go to the clipper with every loop, together with
            // toClipCs.
            Bounds2D bounds = path.GetBounds2D();
            IList<Polyline2D> polylines = new List<Polyline2D>();
            Polyline2D currentPolyline = null;
            path.Render(
                drawContext.Config.RelativeShapeFlattenEpsilon,
                false,
                delegate ()
                {
                    // As in the 3D clip, a polyline is added only when its subpath closes, so open
                    // subpaths are ignored.
                    currentPolyline = new Polyline2D();
                },
                delegate ()
                {
                    currentPolyline.Closed = true;
                    polylines.Add(currentPolyline);
                },
                v => currentPolyline.Add((Point2D)v),
                drawContext.MemoryManager);
            foreach (Polyline2D polyline in polylines)
            {
                bool clipped;
                IList<IList<Point2D>> polygons = clipper.ClipPolygon(polyline, bounds, toClipCs, out clipped);
                if (clipped)
                {
                    allInside = false;
                    clippedPolygons.AddRange(polygons);
                }
                else
                {
                    clippedPolygons.Add(polyline);
                }
            }
            if (clippedPolygons.Count > 0)
            {
                allOutside = false;
            }
        }
        InsideTestResult clipResult;
        if (allInside)
        {
            clipResult = InsideTestResult.Inside;
            clippedDrawable = this;
        }
        else if (allOutside)
        {
            clipResult = InsideTestResult.Outside;
            clippedDrawable = OutsideDrawable.Singleton;
        }
        else
        {
            clipResult = InsideTestResult.BothSides;
            // The new region computes its bounds before it is returned, so callers receive it with
            // Bounds already set.
            var drawable = new PolygonRegionDrawable(clippedPolygons, fill, fillMode);
            drawable.CalculateBounds(drawContext);
            clippedDrawable = drawable;
        }
        return clipResult;
    }

    // The path that this PathDrawable draws.
    private QUAVIRA.Math.Geometry.Path4D path;
    // Whether the path is drawn as a region (true) or as lines (false).
    private bool fill;
    /// <summary>
    /// Winding applies whenever a constructor or the FillMode setter does not assign another mode.
    /// </summary>
    private FillMode fillMode = FillMode.Winding;
}
