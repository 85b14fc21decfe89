/*
 * Turns a Path4D into drawing, bounds and clipping output for a wireframe drawable. An extruded
 * variant adds a copy of the path moved by a vector, plus one connecting edge per flattened
 * vertex. Each operation calls Path4D.Render with a flatten epsilon, three plain handlers and a
 * point sink, and a small nested helper object holds the state those handlers share: the current
 * point buffer, any batched filled subpaths and the clip result flags. Bounds are computed lazily
 * by EnsureBounds and kept until ShapeBounds is set again, so Draw and Clip call it before
 * rendering. Negative configured epsilons are relative and are scaled by a bounds length unless
 * AbsoluteFlatten is set.
 */
using System;
using System.Collections.Generic;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Collections.Generic;

#nullable disable
namespace QUAVIRA.Cad.Drawing.Wireframe
{
/// <summary>Shape drawn from a 4D path, optionally filled.</summary>
  internal class PathShape : DrawableBase
  {
    /// <summary>The path to be drawn.</summary>
    private Path4D path;
    /// <summary>If closed subpaths should be collected and filled together.</summary>
    private bool batchFillPaths = true;
    /// <summary>The fill mode to use.</summary>
    private FillMode fillMode = FillMode.Winding;
    /// <summary>Flags passed on when rendering the path.</summary>
    private byte renderFlags;
    /// <summary>If the shape should be filled.</summary>
    private bool isFilled;
    /// <summary>If the outline of filled subpaths is drawn as well.</summary>
    private bool drawOutline;
    /// <summary>
    /// The bounds to use, even if it is not safe (for example when using depth offsets).
    /// </summary>
    private IBounds3D shapeBounds;
    /// <summary>If to keep using the set bounds.</summary>
    private bool boundsFixed;
    /// <summary>If epsilon values &lt; 0 shouldn't be scaled by the shape's length.</summary>
    private bool absoluteFlatten;

    /// <summary>Creates a new instance of <see cref="PathShape" />.</summary>
    public PathShape()
    {
    }

    /// <summary>
    /// Creates a new instance of <see cref="PathShape" /> drawing <paramref name="path" />.
    /// </summary>
    public PathShape(Path4D path, bool batchFillPaths)
    {
      // Only the path and the batching choice are taken here; fill stays off, no outline is
      // requested and the fill mode keeps its Winding default.
      this.path = path;
      this.batchFillPaths = batchFillPaths;
    }

    /// <summary>
    /// Creates a new instance of <see cref="PathShape" /> drawing <paramref name="path" />,
    /// filled when <paramref name="isFilled" /> is true.
    /// </summary>
    public PathShape(Path4D path, bool batchFillPaths, bool isFilled, bool drawOutline)
    {
      // The fill mode keeps its Winding default; use the five-argument overload to pick another.
      this.path = path;
      this.batchFillPaths = batchFillPaths;
      this.isFilled = isFilled;
      this.drawOutline = drawOutline;
    }

    /// <summary>
    /// Creates a new instance of <see cref="PathShape" /> drawing <paramref name="path" />,
    /// filled with <paramref name="fillMode" /> when <paramref name="isFilled" /> is true.
    /// </summary>
    public PathShape(Path4D path, bool batchFillPaths, bool isFilled, bool drawOutline, FillMode fillMode)
    {
      this.path = path;
      this.batchFillPaths = batchFillPaths;
      this.isFilled = isFilled;
      this.drawOutline = drawOutline;
      this.fillMode = fillMode;
    }

    /// <summary>Gets or sets the path.</summary>
    public Path4D Path
    {
      get {
        return this.path;
      }

      set {
        // Replacing the path does not reset boundsFixed, so bounds already calculated for an
        // earlier path stay in use until ShapeBounds is set to null.
        this.path = value;
      }
    }

    /// <summary>
    /// Gets or sets the value indicating whether closed subpaths are collected and filled together.
    /// </summary>
    public bool BatchFillPaths
    {
      get {
        return this.batchFillPaths;
      }

      set {
        // Read by the fill handlers at render time, so a change takes effect on the next Draw or
        // Clip.
        this.batchFillPaths = value;
      }
    }

    /// <summary>Gets or sets the value indicating whether the shape should be filled.</summary>
    public bool IsFilled
    {
      get {
        return this.isFilled;
      }

      set {
        this.isFilled = value;
      }
    }

    /// <summary>Gets or sets the fill mode.</summary>
    public FillMode FillMode
    {
      get {
        return this.fillMode;
      }

      set {
        this.fillMode = value;
      }
    }

    /// <summary>
    /// Gets or sets the bounds to use; once set, they are kept instead of being calculated.
    /// </summary>
    public IBounds3D ShapeBounds
    {
      get {
        return this.shapeBounds;
      }

      set {
        // Assigning non-null bounds pins them, so EnsureBounds returns them as they are without
        // scanning the path. Assigning null clears the flag, and the next EnsureBounds call
        // recomputes from the path.
        this.shapeBounds = value;
        this.boundsFixed = value != null;
      }
    }

    /// <summary>Gets or sets the flags passed on when rendering the path.</summary>
    public byte RenderFlags
    {
      get {
        return this.renderFlags;
      }

      set {
        // Cast to int and passed as the last argument of the Path4D.Render calls in Draw; the
        // bounds and clip renders pass 0 instead.
        this.renderFlags = value;
      }
    }

    /// <summary>
    /// Gets or sets the value indicating whether relative epsilon values should
    /// be used as fractions of bounds' length <c>False</c> or as they are <c>True</c>.
    /// </summary>
    public bool AbsoluteFlatten
    {
      get {
        return this.absoluteFlatten;
      }

      set {
        // Only consulted when the configured epsilon is negative; a non-negative epsilon is always
        // used as given.
        this.absoluteFlatten = value;
      }
    }

    /// <summary>
    /// Creates a <b>PathShape</b> instance for an arbitrary shape and calculates its bounds.
    /// </summary>
    /// <param name="context">The used draw context.</param>
    /// <param name="shape">The shape to be presented.</param>
    /// <returns>The resulting <b>PathShape</b> instance.</returns>
    public static PathShape CreateFromShape4D(DrawContext context, IShape4D shape)
    {
      // The shape is converted segment by segment into a Path4D in its own coordinates, and the
      // fill flag is copied from the shape.
      Path4D path = PathShape.CreatePath(shape);
      PathShape result = new PathShape() { Path = path, IsFilled = shape.IsFilled };
      // Bounds are computed right away, so the returned instance has them fixed before its first
      // draw or clip.
      result.EnsureBounds(context);
      return result;
    }

    private static Path4D CreatePath(IShape4D shape)
    {
      // The identity matrix leaves the iterator's points untransformed.
      ISegment4DIterator iterator = shape.CreateIterator(Matrix4D.Identity);
      // One three-slot array is reused for every segment: a move or line fills slot 0, and Bezier
      // segments fill more slots, so the whole array is handed to the builder for them.
      Vector4D[] points = new Vector4D[3];
      Path4D.Builder builder = new Path4D.Builder();
      while (iterator.MoveNext())
      {
        // Current writes the segment's points into the array starting at index 0 and returns the
        // segment kind; kinds not listed in the switch are skipped.
        switch (iterator.Current(points, 0))
        {
          case SegmentType.MoveTo:
            builder.MoveTo(points[0]);
            break;
          case SegmentType.LineTo:
            builder.LineTo(points[0]);
            break;
          case SegmentType.QuadBezierTo:
            builder.QuadBezierTo(points);
            break;
          case SegmentType.CubicBezierTo:
            builder.CubicBezierTo(points);
            break;
          case SegmentType.Close:
            builder.Close();
            break;
        }
      }
      // End finishes the builder before GetPath reads the result.
      builder.End();
      return builder.GetPath();
    }

    /// <summary>
    /// Creates a <b>PathShape</b> instance for an arbitrary shape expressed in the xy plane,
    /// transformed by <paramref name="transform" />. A non-zero <paramref name="extrusion" />
    /// creates an extruded shape.
    /// </summary>
    /// <param name="context">The used draw context.</param>
    /// <param name="shape">The shape to be presented.</param>
    /// <param name="transform">The transformation to apply to the shape.</param>
    /// <param name="filled">The boolean value indicating whether the shape should be filled.</param>
    /// <param name="extrusion">The extrusion length along the z axis.</param>
    /// <returns>The resulting <b>PathShape</b> instance.</returns>
    public static PathShape CreateFromShape2D(DrawContext context, IShape2D shape, Matrix4D transform, bool filled, double extrusion)
    {
      // The 2D points are lifted into 4D by the transform as each segment is read, so the built
      // path already lies in the transformed plane.
      ISegment2DIterator iterator = shape.CreateIterator();
      Point2D[] points = new Point2D[3];
      Vector4D[] transformed = new Vector4D[3];
      Path4D.Builder builder = new Path4D.Builder();
      while (iterator.MoveNext())
      {
        SegmentType segmentType = iterator.Current(points, 0);
        switch (segmentType)
        {
          case SegmentType.MoveTo:
            builder.MoveTo(transform.TransformTo4D(points[0]));
            break;
          case SegmentType.LineTo:
            builder.LineTo(transform.TransformTo4D(points[0]));
            break;
          case SegmentType.QuadBezierTo:
            // A quadratic segment converts two points and a cubic three; slots not written for the
            // current segment keep whatever an earlier segment left in them.
            for (int index = 0; index < 2; ++index)
              transformed[index] = transform.TransformTo4D(points[index]);
            builder.QuadBezierTo(transformed);
            break;
          case SegmentType.CubicBezierTo:
            for (int index = 0; index < 3; ++index)
              transformed[index] = transform.TransformTo4D(points[index]);
            builder.CubicBezierTo(transformed);
            break;
          case SegmentType.Close:
            builder.Close();
            break;
        }
      }
      builder.End();
      Path4D path = builder.GetPath();
      // An exactly zero extrusion yields a flat shape; any other value, including a negative one,
      // yields an ExtrudedPathShape.
      if (extrusion == 0.0)
      {
        // The rectangle is built from the path's 2D bounds and assigned through ShapeBounds, which
        // fixes it, so EnsureBounds will not rescan the path later.
        OrientedRectangle3D rectangle = new OrientedRectangle3D(path.GetBounds2D(-0.2));
        return new PathShape() { Path = path, IsFilled = filled, ShapeBounds = rectangle };
      }
      else
      {
        // The box spans depth 0 to the extrusion length over the same 2D bounds. The extrusion
        // vector is the z axis scaled by that length and then passed through the same transform,
        // so it points along the shape's transformed normal.
        OrientedBox3D box = new OrientedBox3D(path.GetBounds2D(-0.2), 0.0, extrusion);
        return new PathShape.ExtrudedPathShape() { Path = path, IsFilled = filled, ExtrusionVector = transform.Transform(extrusion * Vector3D.ZAxis), ShapeBounds = box };
      }
    }

    /// <summary>Gets the bounds.</summary>
    /// <value>The bounds.</value>
    public override IBounds3D Bounds
    {
      get {
        // May be null until EnsureBounds has run, or when the path produced no points.
        return this.shapeBounds;
      }
    }

    /// <inheritdoc />
    public override bool ClipTest(DrawableDrawContext context, ref bool result)
    {
      // Clip testing relies only on the base DrawableBase bounds test, which uses this drawable's
      // bounds.
      return DrawableBase.TestBounds(context, this, ref result);
    }

    /// <inheritdoc />
    public override IBounds3D GetBounds(DrawableDrawContext context, out bool unchanged)
    {
      // Starts as unchanged and flips to false only when the line type widens the bounds.
      unchanged = true;
      // This call fills shapeBounds on first use, so the null check below sees the computed value.
      IBounds3D bounds = this.EnsureBounds(context);
      if (this.shapeBounds != null)
      {
        // A null result from ExpandBoundsForLineType leaves the plain bounds and unchanged set to
        // true.
        IBounds3D expanded = DrawableBase.ExpandBoundsForLineType(context, this.shapeBounds, 0);
        if (expanded != null)
        {
          bounds = expanded;
          unchanged = false;
        }
      }
      return bounds;
    }

    /// <inheritdoc />
    public override void Draw(DrawableDrawContext context, IDrawer2D drawer)
    {
      // The state object is shared by all the buffer helpers below, so each one reaches the
      // drawer, context and shape through it.
      PathShape.ShapeDrawState state = new PathShape.ShapeDrawState();
      state.shape = this;
      state.drawContext = context;
      state.drawer = drawer;
      // A path with no points leaves the bounds null, and nothing is drawn.
      if (this.EnsureBounds(state.drawContext) == null)
        return;
      // Object coordinates to display coordinates. The continuous branch flattens directly in
      // display space; the other branch hands object-space points to the pending state.
      Matrix4D ocsToDcs = state.drawContext.CurrentCoordSystem.OcsToDcs;
      if (state.drawContext.DrawContinuousLineType)
      {
        // Starts with no buffer; the handler that opens a subpath allocates one before any point
        // arrives.
        PathShape.LineStripBuffer2D lineBuffer = new PathShape.LineStripBuffer2D();
        lineBuffer.state = state;
        lineBuffer.points = null;
        if (this.isFilled)
        {
          PathShape.FillPathBuilder fillBuilder = new PathShape.FillPathBuilder();
          fillBuilder.lineBuffer = lineBuffer;
          // Without batching the list stays null; the fill handlers test batchFillPaths before
          // touching it.
          fillBuilder.filledPaths = this.batchFillPaths ? new QuickList<IList<Point2D>>() : null;
          fillBuilder.openCount = 0;
          Vector2D offset;
          // The offset is the corner of the bounds in display space. For a relative epsilon, for
          // example -0.01 with a transformed bounds length of 500, the result is 0.01 * 500 = 5
          // display units.
          double epsilon = this.ComputeFlattenEpsilon(fillBuilder.lineBuffer.state.drawContext.Config.ShapeFlattenEpsilon, this.shapeBounds, ocsToDcs, out offset);
          Matrix4D translation = Transformation4D.Translation(offset.X, offset.Y, 0.0);
          Matrix4D inverseTranslation = Transformation4D.Translation(-offset.X, -offset.Y, 0.0);
          // The path is mapped so the bounds corner sits at the origin, and the translation back
          // is passed alongside. The handlers open a subpath, finish a closed one by filling or
          // batching it, flush whatever is left with the batched fill, and collect 2D points.
          this.path.Render(inverseTranslation * ocsToDcs, translation, epsilon, true, new Action(fillBuilder.BeginSubpath), new Action(fillBuilder.EndSubpath), new Action(fillBuilder.FlushFilledPaths), new Action<Point2D>(fillBuilder.lineBuffer.AddPoint), (int) this.renderFlags);
        }
        else
        {
          Vector2D offset;
          double epsilon = this.ComputeFlattenEpsilon(lineBuffer.state.drawContext.Config.ShapeFlattenEpsilon, this.shapeBounds, ocsToDcs, out offset);
          Matrix4D translation = Transformation4D.Translation(offset.X, offset.Y, 0.0);
          Matrix4D inverseTranslation = Transformation4D.Translation(-offset.X, -offset.Y, 0.0);
          // For unfilled shapes each subpath becomes a polyline: opening flushes any pending open
          // strip, closing draws a closed loop, and the last handler draws any leftover open
          // strip.
          this.path.Render(inverseTranslation * ocsToDcs, translation, epsilon, true, new Action(lineBuffer.FlushOpenAndRestart), new Action(lineBuffer.FlushClosedPath), new Action(lineBuffer.FlushOpenPath), new Action<Point2D>(lineBuffer.AddPointSecondary), (int) this.renderFlags);
        }
      }
      else
      {
        // Points here stay in object coordinates as 3D points, because the pending state applies
        // the line type pattern to them.
        PathShape.PlanarPointBuffer3D pointBuffer = new PathShape.PlanarPointBuffer3D();
        pointBuffer.state = state;
        pointBuffer.points = null;
        // This branch flattens in object coordinates with the relative epsilon. PendingState.DrawPolyline receives
        // 3D points together with the line type.
        this.path.Render(this.ResolveFlattenEpsilon(pointBuffer.state.drawContext.Config.RelativeShapeFlattenEpsilon, this.shapeBounds), false, new Action(pointBuffer.FlushOpenAndRestart), new Action(pointBuffer.FlushClosedPath), new Action(pointBuffer.FlushOpenPath), new Action<Vector4D>(pointBuffer.AddVectorPoint), (int) this.renderFlags);
      }
    }

    /// <inheritdoc />
    public override void GetWorldBounds(DrawableDrawContext context, Bounds3D bounds, bool flag)
    {
      // World bounds are accumulated into the caller's Bounds3D in display coordinates.
      PathShape.WorldBoundsAccumulator accumulator = new PathShape.WorldBoundsAccumulator();
      accumulator.bounds = bounds;
      accumulator.matrix = context.CurrentCoordSystem.OcsToDcs;
      // An epsilon of 0 means no flattening is needed, so the exact path points are transformed
      // one by one; otherwise curves are flattened through the matrix first.
      double epsilon = this.path.GetAbsoluteEpsilon(context.Config.ShapeFlattenEpsilonForBoundsCalculation, accumulator.matrix);
      if (epsilon == 0.0)
      {
        this.path.GetPoints(new Action<Vector4D>(accumulator.ExpandWorldBounds));
      }
      else
      {
        // The no-op delegate is created once and cached in a static field, so bounds passes do not
        // allocate a new one each time.
        Action noOp = PathShape.NoOpCache.cachedNoOpAction ?? (PathShape.NoOpCache.cachedNoOpAction = new Action(PathShape.NoOp));
        // Only the point sink does work here; the three structural handlers are no-ops because
        // bounds need no subpath boundaries.
        this.path.Render(accumulator.matrix, epsilon, false, noOp, noOp, noOp, new Action<Vector4D>(accumulator.bounds.Update), 0);
      }
    }

    /// <inheritdoc />
    public override InsideTestResult Clip(DrawableDrawContext context, out IDrawable result)
    {
      // The clip state is shared by the buffer helpers, which update its flags and output list
      // through ref parameters.
      PathShape.ClipState state = new PathShape.ClipState();
      state.shape = this;
      state.drawContext = context;
      // Without a clipper in the context state nothing can be clipped, so the shape reports itself
      // as fully inside.
      state.clipper = state.drawContext.ContextState?.Clipper;
      if (state.clipper == null)
      {
        result = this;
        return InsideTestResult.Inside;
      }
      else if (this.EnsureBounds(state.drawContext) == null)
      {
        result = this;
        return InsideTestResult.Inside;
      }
      else
      {
        // Clipped pieces are collected here with the context's depth offset.
        state.outputList = new DrawableList(state.drawContext.ContextState.ContextCsDepthOffset);
        state.allInside = true;
        // This flag is passed to the helpers as their all-outside flag and starts true. Every
        // helper that adds output clears it, so a true value at the end means nothing was emitted.
        state.anyClipped = true;
        state.ocsToContext = state.drawContext.ContextState.OcsToContextCs;
        state.depthOffset = state.drawContext.ContextState.ContextCsDepthOffset;
        if (this.isFilled)
        {
          PathShape.PolygonClipBuffer polygonBuffer = new PathShape.PolygonClipBuffer();
          polygonBuffer.clipState = state;
          // Closed subpaths are kept in this list for one combined polygon set only when batching;
          // otherwise each one is clipped as soon as it closes.
          polygonBuffer.polylines = this.batchFillPaths ? new List<Polyline3D>() : (IList<Polyline3D>) null;
          polygonBuffer.currentPolyline = null;
          // Filled paths are flattened with the relative epsilon resolved against the shape's own
          // bounds, and the point sink converts the points into context coordinates.
          this.path.Render(this.ResolveFlattenEpsilon(polygonBuffer.clipState.drawContext.Config.RelativeShapeFlattenEpsilon, this.shapeBounds), false, new Action(polygonBuffer.AddSegment), new Action(polygonBuffer.CloseSegment), new Action(polygonBuffer.FinishPolylines), new Action<Vector4D>(polygonBuffer.AddPoint), 0);
        }
        else
        {
          PathShape.PolylineClipBuffer polylineBuffer = new PathShape.PolylineClipBuffer();
          polylineBuffer.clipState = state;
          polylineBuffer.polylines = new List<Polyline3D>();
          polylineBuffer.currentPolyline = null;
          // Open outlines collect every subpath first; the last handler clips them all in one
          // pass.
          this.path.Render(this.ResolveFlattenEpsilon(polylineBuffer.clipState.drawContext.Config.RelativeShapeFlattenEpsilon, this.shapeBounds), false, new Action(polylineBuffer.StartPolyline), new Action(polylineBuffer.ClosePolyline), new Action(polylineBuffer.ClipPolylines), new Action<Vector4D>(polylineBuffer.AddPoint), 0);
        }
        InsideTestResult testResult;
        // The order of checks matters: fully inside wins, nothing emitted means outside, and any
        // mix returns the collected pieces.
        if (state.allInside)
        {
          testResult = InsideTestResult.Inside;
          result = this;
        }
        else if (state.anyClipped)
        {
          testResult = InsideTestResult.Outside;
          result = EmptyDrawable.Empty;
        }
        else
        {
          testResult = InsideTestResult.BothSides;
          result = state.outputList;
        }
        return testResult;
      }
    }

    /// <summary>
    /// Besides the epsilon, this gives back the x and y of one corner of the bounds after the
    /// transform, which Draw uses as a translation offset.
    /// </summary>
    internal double ComputeFlattenEpsilon(double epsilon, IBounds3D bounds, Matrix4D transform, out Vector2D offset)
    {
      // The bounds are transformed even when the epsilon is absolute, because the offset is always
      // needed.
      IBounds3D transformedBounds = bounds.GetTransformedBounds(transform);
      Point3D corner = transformedBounds.UnspecifiedCornerPosition;
      offset = new Vector2D(corner.X, corner.Y);
      // A non-negative epsilon, or any epsilon when AbsoluteFlatten is set, is returned unchanged.
      if (epsilon >= 0.0 || this.absoluteFlatten)
        return epsilon;
      // A relative epsilon is turned into a fraction of the transformed bounds length: -0.002 with
      // a length of 1000 gives 2.
      double absoluteEpsilon = -epsilon * transformedBounds.GetLength();
      // Zero-length bounds would give a zero tolerance, so the maximum double is used instead,
      // which lets flattening use the coarsest result.
      if (absoluteEpsilon == 0.0)
        absoluteEpsilon = double.MaxValue;
      return absoluteEpsilon;
    }

    /// <summary>
    /// Same rule as ResolveFlattenEpsilon, but the bounds are first transformed by the given
    /// matrix, and the conversion goes through BSplineUtilD.
    /// </summary>
    internal double ToAbsoluteEpsilon(double epsilon, IBounds3D bounds, Matrix4D transform)
    {
      if (epsilon >= 0.0 || this.absoluteFlatten)
        return epsilon;
      IBounds3D transformedBounds = bounds.GetTransformedBounds(transform);
      double absoluteEpsilon = BSplineUtilD.GetAbsoluteEpsilonFromRelativeEpsilon(epsilon, transformedBounds);
      if (absoluteEpsilon == 0.0)
        absoluteEpsilon = double.MaxValue;
      return absoluteEpsilon;
    }

    /// <summary>
    /// Turns a negative, relative epsilon into an absolute tolerance for the given bounds through
    /// BSplineUtilD. Non-negative values, or any value under AbsoluteFlatten, pass through
    /// unchanged.
    /// </summary>
    internal double ResolveFlattenEpsilon(double epsilon, IBounds3D bounds)
    {
      if (epsilon >= 0.0 || this.absoluteFlatten)
        return epsilon;
      double absoluteEpsilon = BSplineUtilD.GetAbsoluteEpsilonFromRelativeEpsilon(epsilon, bounds);
      // A zero result is replaced by the maximum double, so Render is never given a zero tolerance
      // from a relative setting.
      if (absoluteEpsilon == 0.0)
        absoluteEpsilon = double.MaxValue;
      return absoluteEpsilon;
    }

    /// <summary>
    /// Calculates the bounds of the shape and updates <see cref="Bounds" />.
    /// </summary>
    /// <param name="context">
    /// The context for graphics related information such as colors and layers.
    /// </param>
    protected virtual IBounds3D EnsureBounds(DrawContext context)
    {
      // Runs at most once per fixing: after the first call, or after ShapeBounds is set, the
      // cached bounds are returned directly.
      if (!this.boundsFixed)
      {
        PathShape.BoundsAccumulator accumulator = new PathShape.BoundsAccumulator();
        accumulator.bounds = new Bounds3D();
        // An epsilon of 0 means the raw path points are scanned; otherwise the path is flattened
        // so curve bulges are included in the bounds.
        double epsilon = this.path.GetAbsoluteEpsilon(context.Config.ShapeFlattenEpsilonForBoundsCalculation);
        if (epsilon == 0.0)
        {
          this.path.GetPoints(new Action<Vector4D>(accumulator.ExpandBounds));
        }
        else
        {
          Action noOp = PathShape.NoOpCache.cachedNoOpAction ?? (PathShape.NoOpCache.cachedNoOpAction = new Action(PathShape.NoOp));
          this.path.Render(epsilon, false, noOp, noOp, noOp, new Action<Vector4D>(accumulator.bounds.Update), 0);
        }
        // An empty path leaves the accumulator uninitialized, so shapeBounds keeps its previous
        // value, which is null for a new instance.
        if (accumulator.bounds.Initialized)
          this.shapeBounds = accumulator.bounds;
        // Set even when nothing was found, so an empty path is not rescanned on every call.
        this.boundsFixed = true;
      }
      return this.shapeBounds;
    }

    /// <summary>
    /// Clips one polygon and appends the result to output. The updated all-inside flag is returned
    /// rather than passed by reference, so callers must store the return value.
    /// </summary>
    private static bool ClipPolygonInto(IClipper3D clipper, bool allInside, List<IList<Point3D>> output, Polyline3D polygon)
    {
      bool clipped;
      IList<IList<Point3D>> parts = clipper.ClipPolygon(polygon, out clipped);
      // When the clipper changed the polygon, its pieces replace it and the shape is no longer
      // entirely inside; otherwise the original polygon is kept whole.
      if (clipped)
      {
        allInside = false;
        foreach (IList<Point3D> part in (IEnumerable<IList<Point3D>>) parts)
          output.Add(part);
      }
      else
        output.Add(polygon);
      return allInside;
    }

    /// <summary>
    /// Null or empty polylines are skipped; others are copied into a new Polyline3D before
    /// ClipHelper clips them into the output list.
    /// </summary>
    private static void ClipAndAddPolyline(IClipper3D clipper, Polyline3D polyline, int depthOffset, DrawableList output, ref bool allInside, ref bool allOutside)
    {
      if (polyline != null && polyline.Count > 0)
        ClipHelper.AddClippedPolyline(clipper, new Polyline3D(polyline), depthOffset, output, ref allInside, ref allOutside);
    }

    /// <summary>
    /// Shared target of the cached no-op delegates used by the bounds passes.
    /// </summary>
    private static void NoOp()
    {
    }

    /// <summary>
    /// Draws the path twice, once as it is and once moved by the extrusion vector, with a straight
    /// edge joining each flattened vertex to its moved copy. It overrides bounds, drawing and
    /// clipping so all three cover both copies.
    /// </summary>
    internal class ExtrudedPathShape : PathShape
    {
      /// <summary>
      /// The extrusion vector in object coordinates; the default zero vector gives two coinciding
      /// copies.
      /// </summary>
      private Vector3D extrusion;

      public ExtrudedPathShape()
      {
      }

      public ExtrudedPathShape(Path4D path, bool batchFillPaths)
        : base(path, batchFillPaths)
      {
      }

      public ExtrudedPathShape(Path4D path, bool batchFillPaths, bool isFilled, bool drawOutline)
        : base(path, batchFillPaths, isFilled, drawOutline)
      {
      }

      public ExtrudedPathShape(Path4D path, bool batchFillPaths, bool isFilled, bool drawOutline, FillMode fillMode)
        : base(path, batchFillPaths, isFilled, drawOutline, fillMode)
      {
      }

      /// <summary>
      /// This overload always asks for the outline to be drawn.
      /// </summary>
      public ExtrudedPathShape(Path4D path, bool batchFillPaths, bool isFilled, FillMode fillMode)
        : base(path, batchFillPaths, isFilled, true, fillMode)
      {
      }

      /// <summary>
      /// Only the extrusion is set; the path must be assigned through Path before use.
      /// </summary>
      public ExtrudedPathShape(Vector3D extrusion)
      {
        this.extrusion = extrusion;
      }

      public Vector3D ExtrusionVector
      {
        get {
          return this.extrusion;
        }

        set {
          this.extrusion = value;
        }
      }

      public override IBounds3D GetBounds(DrawableDrawContext context, out bool unchanged)
      {
        unchanged = true;
        // The extruded EnsureBounds override runs here, so the bounds include both the base and
        // the moved copy.
        IBounds3D bounds = this.EnsureBounds(context);
        if (bounds != null)
        {
          IBounds3D expanded = DrawableBase.ExpandBoundsForLineType(context, bounds, 0);
          if (expanded != null)
          {
            bounds = expanded;
            unchanged = false;
          }
        }
        return bounds;
      }

      public override void Draw(DrawableDrawContext context, IDrawer2D drawer)
      {
        // Holds the two matrices every emitter needs: object to display, and the same matrix after
        // translating by the extrusion.
        PathShape.ExtrudedPathShape.ExtrudedDrawState state = new PathShape.ExtrudedPathShape.ExtrudedDrawState();
        state.owner = this;
        state.drawContext = context;
        state.drawer = drawer;
        // Although written as a base call, this dispatches to the extruded override, so a shape
        // without points draws nothing.
        if (base.EnsureBounds(state.drawContext) == null)
          return;
        state.ocsToDcs = state.drawContext.CurrentCoordSystem.OcsToDcs;
        // The translation is applied first, so a point run through this matrix is displayed at its
        // extruded position.
        state.extrusionMatrix = state.ocsToDcs * Transformation4D.Translation(this.ExtrusionVector);
        // Filling is only possible when the view looks straight along the entity normal; otherwise
        // filled shapes fall back to outlines.
        bool canFill = this.CanFillExtruded(state.drawContext);
        // Filled shapes and continuous line types go through RenderExtruded. Other cases flatten
        // and hand each strip to PendingState.DrawPolylineMeasured so the line type is applied along the extrusion.
        if (this.isFilled || state.drawContext.DrawContinuousLineType)
        {
          // RenderExtruded flattens the path and feeds polylines, single polygons or batched
          // polygon sets to the three emitters, which draw through the drawer with both matrices.
          this.RenderExtruded(state.drawContext, canFill, new PathShape.ExtrudedPathShape.PolylineEmitter(state.EmitPolyline), new PathShape.ExtrudedPathShape.PointListEmitter(state.EmitPointList), new PathShape.ExtrudedPathShape.FilledPathEmitter(state.EmitFilledPaths));
        }
        else
        {
          // This is the patterned line type case: each strip is given to the pending state with
          // the extrusion vector.
          PathShape.ExtrudedPathShape.ExtrudedLineStripBuffer lineBuffer = new PathShape.ExtrudedPathShape.ExtrudedLineStripBuffer();
          lineBuffer.state = state;
          lineBuffer.currentPoints = null;
          // The strip buffer allocates a pooled 3D buffer when a subpath opens and hands the
          // finished strip to the pending state.
          this.path.Render(this.ResolveFlattenEpsilon(lineBuffer.state.drawContext.Config.RelativeShapeFlattenEpsilon, this.shapeBounds), false, new Action(lineBuffer.StartLineStrip), new Action(lineBuffer.FinishLineStrip), new Action(lineBuffer.CloseLineStrip), new Action<Vector4D>(lineBuffer.AddVectorPoint), 0);
        }
      }

      /// <summary>
      /// Returns true only for a filled shape whose normal, mapped into display space, has
      /// near-zero x and y, meaning it points along the view direction. Then the base and moved
      /// faces project as flat regions that can be filled.
      /// </summary>
      private bool CanFillExtruded(DrawableDrawContext context)
      {
        bool canFill = this.isFilled;
        if (this.isFilled)
        {
          // GetNormal comes from the context's current entity, not from this shape.
          Vector3D direction = context.CurrentCoordSystem.OcsToDcs.Transform(context.CurrentEntity.GetNormal());
          if (!MathUtil.AreApproxEqual(direction.X, 0.0) || !MathUtil.AreApproxEqual(direction.Y, 0.0))
            canFill = false;
        }
        return canFill;
      }

      private void RenderExtruded(DrawableDrawContext context, bool canFill, PathShape.ExtrudedPathShape.PolylineEmitter polylineCallback, PathShape.ExtrudedPathShape.PointListEmitter pointListCallback, PathShape.ExtrudedPathShape.FilledPathEmitter filledCallback)
      {
        PathShape.ExtrudedPathShape.ExtrudedPolylineBuffer buffer = new PathShape.ExtrudedPathShape.ExtrudedPolylineBuffer();
        buffer.polylineCallback = polylineCallback;
        buffer.shape = this;
        buffer.pointListCallback = pointListCallback;
        buffer.filledCallback = filledCallback;
        buffer.drawContext = context;
        buffer.points = null;
        // The tolerance is resolved once against the shape bounds and shared by both render
        // variants.
        double epsilon = this.ResolveFlattenEpsilon(buffer.drawContext.Config.RelativeShapeFlattenEpsilon, this.shapeBounds);
        if (canFill)
        {
          // Filled subpaths are collected here when batching and sent together, so the fill mode
          // can treat inner loops as holes.
          PathShape.ExtrudedPathShape.ExtrudedPolygonBuilder polygonBuilder = new PathShape.ExtrudedPathShape.ExtrudedPolygonBuilder();
          polygonBuilder.polylineState = buffer;
          polygonBuilder.filledPaths = this.batchFillPaths ? new QuickList<IList<Point3D>>() : null;
          // Opening a subpath flushes any pending open strip and starts a new list, closing either
          // batches the list or fills it at once, and the last handler fills the batch.
          this.path.Render(epsilon, false, new Action(polygonBuilder.polylineState.BeginPolygon), new Action(polygonBuilder.EndPolylineSegment), new Action(polygonBuilder.EndFilledPaths), new Action<Vector4D>(polygonBuilder.polylineState.AddPointFromVector), 0);
        }
        else
          this.path.Render(epsilon, false, new Action(buffer.StartLine), new Action(buffer.EndLine), new Action(buffer.CloseLine), new Action<Vector4D>(buffer.AddVectorPoint), 0);
      }

      /// <summary>
      /// Draws the base outline and the moved outline, plus one connecting line per vertex. A
      /// closed square of four points gives four connectors and two closed loops.
      /// </summary>
      private void DrawExtrudedPolyline(DrawableDrawContext context, IDrawer2D drawer, Matrix4D baseTransform, Matrix4D extrudedTransform, IList<Point3D> points, bool closed)
      {
        QuickList<Point2D> basePoints = new QuickList<Point2D>();
        QuickList<Point2D> extrudedPoints = new QuickList<Point2D>();
        int count = points.Count;
        for (int index = 0; index < count; ++index)
        {
          Point3D point = points[index];
          // Each point goes through both matrices, so the base and extruded lists stay
          // index-aligned.
          Point2D basePoint = baseTransform.TransformTo2D(point);
          basePoints.Add(basePoint);
          Point2D extrudedPoint = extrudedTransform.TransformTo2D(point);
          extrudedPoints.Add(extrudedPoint);
          drawer.DrawLine(basePoint, extrudedPoint);
        }
        drawer.DrawLines(basePoints, closed);
        drawer.DrawLines(extrudedPoints, closed);
      }

      /// <summary>
      /// Fills the base face and the moved face of one polygon and draws the connecting edges; an
      /// empty list draws nothing.
      /// </summary>
      private void FillExtrudedPolygon(DrawableDrawContext context, IDrawer2D drawer, Matrix4D baseTransform, Matrix4D extrudedTransform, IList<Point3D> points)
      {
        if (points.Count <= 0)
          return;
        QuickList<Point2D> basePoints = new QuickList<Point2D>();
        QuickList<Point2D> extrudedPoints = new QuickList<Point2D>();
        int count = points.Count;
        for (int index = 0; index < count; ++index)
        {
          Point3D point = points[index];
          Point2D basePoint = baseTransform.TransformTo2D(point);
          basePoints.Add(basePoint);
          Point2D extrudedPoint = extrudedTransform.TransformTo2D(point);
          extrudedPoints.Add(extrudedPoint);
          drawer.DrawLine(basePoint, extrudedPoint);
        }
        // FillLines is used without a fill mode because this path handles one unbatched polygon at
        // a time.
        drawer.FillLines(basePoints);
        drawer.FillLines(extrudedPoints);
      }

      /// <summary>
      /// Fills all subpaths of each face in one FillPath call, so the fill mode decides how nested
      /// loops combine; connectors are still drawn per vertex.
      /// </summary>
      private void FillExtrudedPaths(DrawableDrawContext context, IDrawer2D drawer, Matrix4D baseTransform, Matrix4D extrudedTransform, IList<IList<Point3D>> paths, FillMode fillMode)
      {
        QuickList<IList<Point2D>> basePaths = new QuickList<IList<Point2D>>();
        QuickList<IList<Point2D>> extrudedPaths = new QuickList<IList<Point2D>>();
        foreach (IList<Point3D> points in (IEnumerable<IList<Point3D>>) paths)
        {
          // Empty subpaths are left out of both faces, which keeps the two path lists the same
          // length.
          if (points.Count > 0)
          {
            QuickList<Point2D> basePoints = new QuickList<Point2D>();
            QuickList<Point2D> extrudedPoints = new QuickList<Point2D>();
            basePaths.Add(basePoints);
            extrudedPaths.Add(extrudedPoints);
            int count = points.Count;
            for (int index = 0; index < count; ++index)
            {
              Point3D point = points[index];
              Point2D basePoint = baseTransform.TransformTo2D(point);
              basePoints.Add(basePoint);
              Point2D extrudedPoint = extrudedTransform.TransformTo2D(point);
              extrudedPoints.Add(extrudedPoint);
              drawer.DrawLine(basePoint, extrudedPoint);
            }
          }
        }
        // If every subpath was empty, no fill call is made.
        if (basePaths.Count <= 0)
          return;
        drawer.FillPath(basePaths, fillMode);
        drawer.FillPath(extrudedPaths, fillMode);
      }

      /// <inheritdoc />
      public override void GetWorldBounds(DrawableDrawContext context, Bounds3D bounds, bool flag)
      {
        PathShape.ExtrudedPathShape.ExtrusionBoundsAccumulator accumulator = new PathShape.ExtrudedPathShape.ExtrusionBoundsAccumulator();
        accumulator.bounds = bounds;
        Matrix4D ocsToDcs = context.CurrentCoordSystem.OcsToDcs;
        // The extrusion is mapped into display space once, so each flattened display point also
        // adds its moved partner.
        accumulator.offset = ocsToDcs.TransformTo4D(this.extrusion);
        double epsilon = this.path.GetAbsoluteEpsilon(context.Config.ShapeFlattenEpsilonForBoundsCalculation);
        Action noOp = PathShape.ExtrudedPathShape.NoOpDelegateCache.noOpAction ?? (PathShape.ExtrudedPathShape.NoOpDelegateCache.noOpAction = new Action(PathShape.NoOp));
        // Render here transforms to display space itself, so the accumulator receives display
        // points and only adds the precomputed offset.
        this.path.Render(ocsToDcs, epsilon, false, noOp, noOp, noOp, new Action<Vector4D>(accumulator.ExpandBounds), 0);
      }

      public override InsideTestResult Clip(DrawableDrawContext context, out IDrawable result)
      {
        // Mirrors the base Clip, but output can include the base copy, the moved copy and the
        // connectors.
        PathShape.ExtrudedPathShape.ExtrudedClipState state = new PathShape.ExtrudedPathShape.ExtrudedClipState();
        state.shape = this;
        state.drawContext = context;
        state.clipper = state.drawContext.ContextState?.Clipper;
        if (state.clipper == null)
        {
          result = this;
          return InsideTestResult.Inside;
        }
        else
        {
          // The result is not checked here; the call only makes sure the bounds are computed
          // before clipping.
          this.EnsureBounds(state.drawContext);
          state.depthOffset = state.drawContext.ContextState.ContextCsDepthOffset;
          state.outputList = new DrawableList(state.depthOffset);
          state.allInside = true;
          // Starts true and is cleared whenever any piece is added, so it means nothing was
          // emitted when it is still true at the end.
          state.anyClipped = true;
          state.ocsToContext = state.drawContext.ContextState.OcsToContextCs;
          // The extrusion is mapped into context coordinates to match the points, which Render
          // delivers in context space for the filled and patterned branches.
          state.extrusionOffset = state.ocsToContext.Transform(this.extrusion);
          if (this.isFilled)
          {
            PathShape.ExtrudedPathShape.ExtrudedClipSegments segments = new PathShape.ExtrudedPathShape.ExtrudedClipSegments();
            segments.clipState = state;
            // Both lists stay null without batching; the segment handlers check batchFillPaths
            // before using them.
            segments.polylinesA = null;
            segments.closedLine = null;
            segments.polylinesB = null;
            segments.offsetLine = null;
            if (this.batchFillPaths)
            {
              segments.polylinesA = new List<Polyline3D>();
              segments.polylinesB = new List<Polyline3D>();
            }
            // Each flattened point is added to the base polyline and, shifted by the extrusion, to
            // the moved polyline, so the two stay index-aligned.
            this.path.Render(segments.clipState.ocsToContext, this.ResolveFlattenEpsilon(segments.clipState.drawContext.Config.RelativeShapeFlattenEpsilon, this.shapeBounds), false, new Action(segments.AddSegment), new Action(segments.CloseSegment), new Action(segments.FinishPolylines), new Action<Vector4D>(segments.AddPoint), 0);
          }
          else if (state.drawContext.DrawContinuousLineType)
          {
            // In this branch isFilled is false, so CanFillExtruded returns false and
            // RenderExtruded reaches only the polyline emitter; the cached empty receivers just
            // fill the other two parameters.
            bool canFill = this.CanFillExtruded(state.drawContext);
            this.RenderExtruded(state.drawContext, canFill, new PathShape.ExtrudedPathShape.PolylineEmitter(state.EmitPolyline), PathShape.ExtrudedPathShape.CallbackCache.pointListDelegate ?? (PathShape.ExtrudedPathShape.CallbackCache.pointListDelegate = new PathShape.ExtrudedPathShape.PointListEmitter(PathShape.ExtrudedPathShape.CallbackCache.Instance.ReceivePointList)), PathShape.ExtrudedPathShape.CallbackCache.filledPathDelegate ?? (PathShape.ExtrudedPathShape.CallbackCache.filledPathDelegate = new PathShape.ExtrudedPathShape.FilledPathEmitter(PathShape.ExtrudedPathShape.CallbackCache.Instance.ReceiveFilledPath)));
          }
          else
          {
            // Patterned line type case: strips go to the pending state, which splits them into
            // shapes and passes them back through the clip state's callbacks.
            PathShape.ExtrudedPathShape.ExtrudedContinuousClipBuffer clipBuffer = new PathShape.ExtrudedPathShape.ExtrudedContinuousClipBuffer();
            clipBuffer.clipState = state;
            clipBuffer.points = null;
            // GetRelativeCoordSystem takes the context depth offset. Its result is what PendingState.DrawPolylineToShapes uses in this buffer.
            clipBuffer.coordSystem = clipBuffer.clipState.drawContext.GetRelativeCoordSystem(clipBuffer.clipState.drawContext.ContextState.ContextCsDepthOffset);
            // Points arrive already in context coordinates because the render is given the
            // object-to-context matrix.
            this.path.Render(clipBuffer.clipState.ocsToContext, this.ResolveFlattenEpsilon(clipBuffer.clipState.drawContext.Config.RelativeShapeFlattenEpsilon, this.shapeBounds), false, new Action(clipBuffer.FlushPoints), new Action(clipBuffer.FlushClosedPoints), new Action(clipBuffer.FlushPointsSecondary), new Action<Vector4D>(clipBuffer.AddPoint), 0);
          }
          InsideTestResult testResult;
          // Same priority as the base Clip: inside, then nothing emitted, then the mixed result.
          if (state.allInside)
          {
            testResult = InsideTestResult.Inside;
            result = this;
          }
          else if (state.anyClipped)
          {
            testResult = InsideTestResult.Outside;
            result = EmptyDrawable.Empty;
          }
          else
          {
            testResult = InsideTestResult.BothSides;
            result = state.outputList;
          }
          return testResult;
        }
      }

      /// <summary>
      /// Calculates the bounds of the extruded shape and updates <see cref="PathShape.Bounds" />.
      /// </summary>
      /// <param name="context">
      /// The context for graphics related information such as colors and layers.
      /// </param>
      protected override IBounds3D EnsureBounds(DrawContext context)
      {
        // Same caching rule as the base EnsureBounds, but each point also adds its extruded
        // partner, so the box covers both copies.
        if (!this.boundsFixed)
        {
          PathShape.ExtrudedPathShape.ExtrudedBoundsBuffer accumulator = new PathShape.ExtrudedPathShape.ExtrudedBoundsBuffer();
          accumulator.bounds = new Bounds3D();
          // The extrusion is widened to 4D so it can be added directly to the points Render
          // delivers.
          accumulator.offset = (Vector4D) this.extrusion;
          double epsilon = this.path.GetAbsoluteEpsilon(context.Config.ShapeFlattenEpsilonForBoundsCalculation);
          Action noOp = PathShape.ExtrudedPathShape.NoOpDelegateCache.noOpAction ?? (PathShape.ExtrudedPathShape.NoOpDelegateCache.noOpAction = new Action(PathShape.NoOp));
          this.path.Render(epsilon, false, noOp, noOp, noOp, new Action<Vector4D>(accumulator.ExpandBounds), 0);
          // An empty path leaves shapeBounds unchanged, which is null for a new instance.
          if (accumulator.bounds.Initialized)
            this.shapeBounds = accumulator.bounds;
          this.boundsFixed = true;
        }
        return this.shapeBounds;
      }

      /// <summary>
      /// Routes one polyline through the clipper. Fully inside adds it whole, partly inside adds
      /// its clipped pieces, and outside adds nothing but clears allInside. The allOutside flag is
      /// cleared whenever something is added.
      /// </summary>
      private static void ClipPolylineInto(Polyline3D polyline, IClipper3D clipper, int depthOffset, DrawableList output, ref bool allInside, ref bool allOutside)
      {
        IList<Polyline3D> clippedPolylines;
        switch (clipper.Clip(polyline, out clippedPolylines))
        {
          case InsideTestResult.Inside:
            GeometryDrawable.AddDrawable(output, depthOffset, polyline);
            allOutside = false;
            break;
          case InsideTestResult.BothSides:
            foreach (Polyline3D clippedPolyline in (IEnumerable<Polyline3D>) clippedPolylines)
              GeometryDrawable.AddDrawable(output, depthOffset, clippedPolyline);
            allInside = false;
            allOutside = false;
            break;
          case InsideTestResult.Outside:
            allInside = false;
            break;
        }
      }

      /// <summary>
      /// Adds one clipped two-point line per vertex, joining the base point to the offset point at
      /// the same index, so the offset polyline must hold at least as many points as the base.
      /// </summary>
      private void AddConnectingLines(IClipper3D clipper, Polyline3D basePolyline, Polyline3D offsetPolyline, int depthOffset, DrawableList output, ref bool allInside, ref bool allOutside)
      {
        for (int index = 0; index < basePolyline.Count; ++index)
        {
          Point3D start = basePolyline[index];
          Point3D end = offsetPolyline[index];
          ClipHelper.AddClippedPolyline(clipper, new Polyline3D(new Point3D[2] { start, end }), depthOffset, output, ref allInside, ref allOutside);
        }
      }

      [Serializable]
      internal sealed class CallbackCache
      {
        /// <summary>
        /// A single shared receiver instance; the two static fields below cache delegates bound to
        /// it so they are made once.
        /// </summary>
        public static readonly PathShape.ExtrudedPathShape.CallbackCache Instance = new PathShape.ExtrudedPathShape.CallbackCache();
        public static PathShape.ExtrudedPathShape.PointListEmitter pointListDelegate;
        public static PathShape.ExtrudedPathShape.FilledPathEmitter filledPathDelegate;

        public CallbackCache()
        {
        }

        /// <summary>
        /// Intentionally empty receiver used where point lists must be accepted but not drawn.
        /// </summary>
        internal void ReceivePointList(IList<Point3D> points)
        {
        }

        /// <summary>
        /// Intentionally empty receiver for batched filled paths.
        /// </summary>
        internal void ReceiveFilledPath(IList<IList<Point3D>> paths, FillMode fillMode)
        {
        }
      }

      /// <summary>
      /// Binds the drawer, context and the two display matrices so that RenderExtruded's emitters
      /// can call the owner's drawing methods.
      /// </summary>
      internal sealed class ExtrudedDrawState
      {
        public PathShape.ExtrudedPathShape owner;
        public DrawableDrawContext drawContext;
        public IDrawer2D drawer;
        public Matrix4D ocsToDcs;
        public Matrix4D extrusionMatrix;

        public ExtrudedDrawState()
        {
        }

        /// <summary>
        /// Draws one flattened strip with its moved copy and connectors; closed joins the last
        /// point back to the first in both loops.
        /// </summary>
        internal void EmitPolyline(IList<Point3D> points, bool closed)
        {
          this.owner.DrawExtrudedPolyline(this.drawContext, this.drawer, this.ocsToDcs, this.extrusionMatrix, points, closed);
        }

        internal void EmitPointList(IList<Point3D> points)
        {
          // Fills one unbatched polygon on both faces.
          this.owner.FillExtrudedPolygon(this.drawContext, this.drawer, this.ocsToDcs, this.extrusionMatrix, points);
        }

        internal void EmitFilledPaths(IList<IList<Point3D>> paths, FillMode fillMode)
        {
          // Fills a batch of subpaths on both faces with the given fill mode.
          this.owner.FillExtrudedPaths(this.drawContext, this.drawer, this.ocsToDcs, this.extrusionMatrix, paths, fillMode);
        }
      }

      /// <summary>
      /// Collects one flattened strip at a time for the patterned extruded draw and passes it to
      /// the pending state.
      /// </summary>
      internal sealed class ExtrudedLineStripBuffer
      {
        /// <summary>
        /// Taken from the context's pooled 3D buffer when a strip starts; null between strips.
        /// </summary>
        public IList<Point3D> currentPoints;
        public PathShape.ExtrudedPathShape.ExtrudedDrawState state;

        public ExtrudedLineStripBuffer()
        {
        }

        /// <summary>
        /// Starts a new strip after handing the pending one to PendingState.DrawPolylineMeasured as open. When drawPlain
        /// comes back true the plain extruded polyline is drawn instead.
        /// </summary>
        internal void StartLineStrip()
        {
          if (this.currentPoints != null)
          {
            bool drawPlain;
            // The extrusion vector is passed so the pattern is measured along the extruded
            // geometry; drawPlain tells whether the plain extruded polyline still needs drawing.
            this.state.drawContext.PendingState.DrawPolylineMeasured(this.state.drawContext, this.state.drawer, this.currentPoints, false, this.state.owner.extrusion, this.state.drawContext.LineType, out drawPlain);
            if (drawPlain)
              this.state.owner.DrawExtrudedPolyline(this.state.drawContext, this.state.drawer, this.state.ocsToDcs, this.state.extrusionMatrix, this.currentPoints, false);
          }
          // A fresh pooled buffer is taken for the next strip's points.
          this.currentPoints = this.state.drawContext.GetPoints3DBuffer();
        }

        /// <summary>
        /// Hands the current strip on as closed. It assumes a strip is open, because currentPoints
        /// is read without a null check.
        /// </summary>
        internal void FinishLineStrip()
        {
          bool drawPlain;
          this.state.drawContext.PendingState.DrawPolylineMeasured(this.state.drawContext, this.state.drawer, this.currentPoints, true, this.state.owner.extrusion, this.state.drawContext.LineType, out drawPlain);
          if (drawPlain)
            this.state.owner.DrawExtrudedPolyline(this.state.drawContext, this.state.drawer, this.state.ocsToDcs, this.state.extrusionMatrix, this.currentPoints, true);
          this.currentPoints = null;
        }

        /// <summary>
        /// Finishes any leftover strip as open and leaves no buffer behind.
        /// </summary>
        internal void CloseLineStrip()
        {
          if (this.currentPoints != null)
          {
            bool drawPlain;
            this.state.drawContext.PendingState.DrawPolylineMeasured(this.state.drawContext, this.state.drawer, this.currentPoints, false, this.state.owner.extrusion, this.state.drawContext.LineType, out drawPlain);
            if (drawPlain)
              this.state.owner.DrawExtrudedPolyline(this.state.drawContext, this.state.drawer, this.state.ocsToDcs, this.state.extrusionMatrix, this.currentPoints, false);
          }
          this.currentPoints = null;
        }

        /// <summary>
        /// Drops the fourth component; a strip must already be open, or this would fail on a null
        /// buffer.
        /// </summary>
        internal void AddVectorPoint(Vector4D point)
        {
          this.currentPoints.Add((Point3D) point);
        }
      }

      /// <summary>
      /// Collects flattened points for RenderExtruded and sends finished strips to whichever
      /// emitter fits: polyline, single polygon or batched polygons.
      /// </summary>
      internal sealed class ExtrudedPolylineBuffer
      {
        public IList<Point3D> points;
        public PathShape.ExtrudedPathShape.PolylineEmitter polylineCallback;
        public PathShape.ExtrudedPathShape shape;
        public PathShape.ExtrudedPathShape.PointListEmitter pointListCallback;
        public PathShape.ExtrudedPathShape.FilledPathEmitter filledCallback;
        public DrawableDrawContext drawContext;

        public ExtrudedPolylineBuffer()
        {
        }

        /// <summary>
        /// Starts a polygon subpath. A pending non-empty strip is first emitted as an open
        /// polyline, and a new QuickList is used so it can be kept in a batch.
        /// </summary>
        internal void BeginPolygon()
        {
          if (this.points != null)
          {
            if (this.points.Count > 0)
              this.polylineCallback(this.points, false);
            this.points = null;
          }
          this.points = new QuickList<Point3D>();
        }

        internal void AddPointFromVector(Vector4D point)
        {
          this.points.Add((Point3D) point);
        }

        /// <summary>
        /// A pending non-empty strip is emitted as open before a new buffer from GetPoints3DBuffer is taken.
        /// </summary>
        internal void StartLine()
        {
          if (this.points != null && this.points.Count > 0)
            this.polylineCallback(this.points, false);
          this.points = this.drawContext.GetPoints3DBuffer();
        }

        /// <summary>
        /// Emits the strip as closed if it has points, then clears the buffer; a strip must be open
        /// when this runs.
        /// </summary>
        internal void EndLine()
        {
          if (this.points.Count > 0)
            this.polylineCallback(this.points, true);
          this.points = null;
        }

        /// <summary>
        /// Emits any leftover strip as open.
        /// </summary>
        internal void CloseLine()
        {
          if (this.points != null && this.points.Count > 0)
            this.polylineCallback(this.points, false);
          this.points = null;
        }

        internal void AddVectorPoint(Vector4D point)
        {
          this.points.Add((Point3D) point);
        }
      }

      /// <summary>
      /// Adds the closing and batching steps for filled extruded rendering on top of
      /// ExtrudedPolylineBuffer, which provides the start and point handlers.
      /// </summary>
      internal sealed class ExtrudedPolygonBuilder
      {
        public QuickList<IList<Point3D>> filledPaths;
        public PathShape.ExtrudedPathShape.ExtrudedPolylineBuffer polylineState;

        public ExtrudedPolygonBuilder()
        {
        }

        /// <summary>
        /// With batching, the list is kept for the final fill whatever its size; without batching,
        /// a non-empty list is filled at once. Either way the buffer is cleared, so the kept list
        /// is not reused.
        /// </summary>
        internal void EndPolylineSegment()
        {
          if (this.polylineState.shape.batchFillPaths)
            this.filledPaths.Add(this.polylineState.points);
          else if (this.polylineState.points.Count > 0)
            this.polylineState.pointListCallback(this.polylineState.points);
          this.polylineState.points = null;
        }

        /// <summary>
        /// An unclosed strip left at the end is drawn as an open outline. Then the whole batch, if
        /// any, is filled once with the shape's fill mode and cleared.
        /// </summary>
        internal void EndFilledPaths()
        {
          if (this.polylineState.points != null)
          {
            if (this.polylineState.points.Count > 0)
              this.polylineState.polylineCallback(this.polylineState.points, false);
            this.polylineState.points = null;
          }
          // The order of the test matters: when batching is off the list is null and is never
          // read.
          if (!this.polylineState.shape.batchFillPaths || this.filledPaths.Count <= 0)
            return;
          this.polylineState.filledCallback(this.filledPaths, this.polylineState.shape.fillMode);
          this.filledPaths.Clear();
        }
      }

      /// <summary>
      /// Grows world bounds by each display-space point and the same point moved by the
      /// display-space extrusion.
      /// </summary>
      internal sealed class ExtrusionBoundsAccumulator
      {
        public Bounds3D bounds;
        public Vector4D offset;

        public ExtrusionBoundsAccumulator()
        {
        }

        internal void ExpandBounds(Vector4D point)
        {
          this.bounds.Update(point);
          this.bounds.Update(point + this.offset);
        }
      }

      /// <summary>
      /// Shared clip state for the extruded Clip. It holds the flags cleared by the helpers, the
      /// output list, and lazily created callbacks that the pending state reports split pieces
      /// through.
      /// </summary>
      internal sealed class ExtrudedClipState
      {
        public IClipper3D clipper;
        public int depthOffset;
        public DrawableList outputList;
        public bool allInside;
        public bool anyClipped;
        public PathShape.ExtrudedPathShape shape;
        public DrawableDrawContext drawContext;
        public Vector3D extrusionOffset;
        public Matrix4D ocsToContext;
        /// <summary>
        /// These delegates are created on first use and kept, so repeated flushes in one clip pass
        /// reuse the same instances.
        /// </summary>
        public Action<PolylineSet> polylineClipCallback;
        public Action<PolylineSet> polylineAddCallback;
        public Action<PolylineSet> polylineAddCallbackSecondary;
        public Action<PolylineSet> filledPathCallback;
        public Action<PolylineSet> filledPathAddCallback;
        public Action<PolylineSet> filledPathAddCallbackSecondary;

        public ExtrudedClipState()
        {
        }

        internal void EmitPolyline(IList<Point3D> points, bool closed)
        {
          // Builds the polyline in context coordinates through ocsToContext, then clips it with
          // the shared flags.
          PathShape.ExtrudedPathShape.ClipPolylineInto(new Polyline3D(closed, this.ocsToContext, points), this.clipper, this.depthOffset, this.outputList, ref this.allInside, ref this.anyClipped);
        }

        internal void ClipFilledPath(PolylineSet polylineSet)
        {
          // Pieces from the pending state are clipped, and those that survive are added to the
          // output through AddClippedFilled.
          polylineSet.ClipPolylines(this.clipper, this.polylineClipCallback ?? (this.polylineClipCallback = new Action<PolylineSet>(this.AddClippedFilled)), ref this.allInside, ref this.anyClipped);
        }

        internal void AddClippedFilled(PolylineSet polylineSet)
        {
          // Converts the surviving piece set into a drawable at the context depth offset.
          this.outputList.Add(polylineSet.ToDrawable(this.depthOffset));
        }

        internal void ClipFilledPathSecondary(PolylineSet polylineSet)
        {
          // Same as ClipFilledPath, but uses its own cached add callback.
          polylineSet.ClipPolylines(this.clipper, this.polylineAddCallbackSecondary ?? (this.polylineAddCallbackSecondary = new Action<PolylineSet>(this.AddClippedFilledSecondary)), ref this.allInside, ref this.anyClipped);
        }

        internal void AddClippedFilledSecondary(PolylineSet polylineSet)
        {
          this.outputList.Add(polylineSet.ToDrawable(this.depthOffset));
        }

        internal void ClipFilledPathTertiary(PolylineSet polylineSet)
        {
          // Same as ClipFilledPath, but uses a third cached add callback.
          polylineSet.ClipPolylines(this.clipper, this.filledPathAddCallback ?? (this.filledPathAddCallback = new Action<PolylineSet>(this.AddClippedFilledTertiary)), ref this.allInside, ref this.anyClipped);
        }

        internal void AddClippedFilledTertiary(PolylineSet polylineSet)
        {
          this.outputList.Add(polylineSet.ToDrawable(this.depthOffset));
        }
      }

      /// <summary>
      /// Builds paired base and offset polylines for a filled extruded clip, and clips them as
      /// polygons plus connecting edges when subpaths close.
      /// </summary>
      internal sealed class ExtrudedClipSegments
      {
        public Polyline3D closedLine;
        public Polyline3D offsetLine;
        /// <summary>
        /// Base polygons collected when batching; polylinesB holds the matching offset polygons at
        /// the same indexes.
        /// </summary>
        public IList<Polyline3D> polylinesA;
        public IList<Polyline3D> polylinesB;
        public PathShape.ExtrudedPathShape.ExtrudedClipState clipState;

        public ExtrudedClipSegments()
        {
        }

        /// <summary>
        /// A non-empty pair still pending here was never closed, so it is clipped as open base and
        /// offset lines plus connectors before a new pair is started.
        /// </summary>
        internal void AddSegment()
        {
          if (this.closedLine != null && this.closedLine.Count > 0)
          {
            PathShape.ClipAndAddPolyline(this.clipState.clipper, this.closedLine, this.clipState.depthOffset, this.clipState.outputList, ref this.clipState.allInside, ref this.clipState.anyClipped);
            PathShape.ClipAndAddPolyline(this.clipState.clipper, this.offsetLine, this.clipState.depthOffset, this.clipState.outputList, ref this.clipState.allInside, ref this.clipState.anyClipped);
            this.clipState.shape.AddConnectingLines(this.clipState.clipper, this.closedLine, this.offsetLine, this.clipState.depthOffset, this.clipState.outputList, ref this.clipState.allInside, ref this.clipState.anyClipped);
          }
          this.closedLine = new Polyline3D();
          this.offsetLine = new Polyline3D();
        }

        /// <summary>
        /// Marks both polylines closed; a pair must have been started, since neither is checked for
        /// null.
        /// </summary>
        internal void CloseSegment()
        {
                    closedLine.Closed = true;
                    offsetLine.Closed = true;
          if (this.clipState.shape.batchFillPaths)
          {
            // Batched pairs are appended together so the lists stay index-aligned for
            // FinishPolylines.
            this.polylinesA.Add(this.closedLine);
            this.polylinesB.Add(this.offsetLine);
          }
          else
          {
            List<IList<Point3D>> basePolygons = new List<IList<Point3D>>();
            List<IList<Point3D>> offsetPolygons = new List<IList<Point3D>>();
            // Each face is clipped as a polygon; the returned flag must be stored because
            // ClipPolygonInto does not take it by reference.
            this.clipState.allInside = PathShape.ClipPolygonInto(this.clipState.clipper, this.clipState.allInside, basePolygons, this.closedLine);
            this.clipState.allInside = PathShape.ClipPolygonInto(this.clipState.clipper, this.clipState.allInside, offsetPolygons, this.offsetLine);
            this.clipState.shape.AddConnectingLines(this.clipState.clipper, this.closedLine, this.offsetLine, this.clipState.depthOffset, this.clipState.outputList, ref this.clipState.allInside, ref this.clipState.anyClipped);
            if (basePolygons.Count > 0)
            {
              // Adding a polygon set means something was emitted, so the nothing-emitted flag is
              // cleared.
              this.clipState.anyClipped = false;
              this.clipState.outputList.Add(new PolygonSetDrawable(basePolygons, this.clipState.drawContext.ContextState.ContextCsDepthOffset, this.clipState.shape.isFilled, this.clipState.shape.fillMode));
            }
            if (offsetPolygons.Count > 0)
            {
              this.clipState.anyClipped = false;
              this.clipState.outputList.Add(new PolygonSetDrawable(offsetPolygons, this.clipState.drawContext.ContextState.ContextCsDepthOffset, this.clipState.shape.isFilled, this.clipState.shape.fillMode));
            }
          }
          // Cleared so the next AddSegment does not treat this pair as an open leftover.
          this.closedLine = null;
          this.offsetLine = null;
        }

        /// <summary>
        /// Only does work when batching: every collected pair is clipped, its connectors are added,
        /// and each face becomes one polygon set with the shape's fill mode.
        /// </summary>
        internal void FinishPolylines()
        {
          if (this.clipState.shape.batchFillPaths)
          {
            List<IList<Point3D>> basePolygons = new List<IList<Point3D>>();
            List<IList<Point3D>> offsetPolygons = new List<IList<Point3D>>();
            // Indexes pair the base and offset lists, which grow together in CloseSegment.
            for (int index = 0; index < this.polylinesA.Count; ++index)
            {
              this.clipState.allInside = PathShape.ClipPolygonInto(this.clipState.clipper, this.clipState.allInside, basePolygons, this.polylinesA[index]);
              this.clipState.allInside = PathShape.ClipPolygonInto(this.clipState.clipper, this.clipState.allInside, offsetPolygons, this.polylinesB[index]);
              this.clipState.shape.AddConnectingLines(this.clipState.clipper, this.polylinesA[index], this.polylinesB[index], this.clipState.depthOffset, this.clipState.outputList, ref this.clipState.allInside, ref this.clipState.anyClipped);
            }
            if (basePolygons.Count > 0)
            {
              this.clipState.anyClipped = false;
              this.clipState.outputList.Add(new PolygonSetDrawable(basePolygons, this.clipState.drawContext.ContextState.ContextCsDepthOffset, this.clipState.shape.isFilled, this.clipState.shape.fillMode));
            }
            if (offsetPolygons.Count > 0)
            {
              this.clipState.anyClipped = false;
              this.clipState.outputList.Add(new PolygonSetDrawable(offsetPolygons, this.clipState.drawContext.ContextState.ContextCsDepthOffset, this.clipState.shape.isFilled, this.clipState.shape.fillMode));
            }
            // Both lists are cleared so a later finish does not clip the same polygons again.
            this.polylinesA.Clear();
            this.polylinesB.Clear();
          }
        }

        /// <summary>
        /// Adds the point to the base polyline and its extruded copy to the offset polyline,
        /// keeping the two the same length; a pair must already have been started.
        /// </summary>
        internal void AddPoint(Vector4D vector)
        {
          Point3D point3D = (Point3D) vector;
                    closedLine.Add(point3D);
                    offsetLine.Add(point3D + this.clipState.extrusionOffset);
        }
      }

      /// <summary>
      /// Collects strips in context coordinates for the patterned clip of an unfilled extruded
      /// shape.
      /// </summary>
      internal sealed class ExtrudedContinuousClipBuffer
      {
        public IList<Point3D> points;
        /// <summary>
        /// Obtained from the context with its depth offset and passed to the pending state with
        /// every strip.
        /// </summary>
        public CoordSystem coordSystem;
        public PathShape.ExtrudedPathShape.ExtrudedClipState clipState;

        public ExtrudedContinuousClipBuffer()
        {
        }

        /// <summary>
        /// Flushes the pending points as an open line through PendingState.DrawPolylineToShapes. When addPlain is true the
        /// plain polyline is clipped instead. A fresh buffer from GetPoints3DBuffer follows.
        /// </summary>
        internal void FlushPoints()
        {
          if (this.points != null)
          {
            bool addPlain;
            this.clipState.drawContext.PendingState.DrawPolylineToShapes(this.clipState.drawContext, this.clipState.polylineAddCallback ?? (this.clipState.polylineAddCallback = new Action<PolylineSet>(this.clipState.ClipFilledPath)), this.clipState.drawContext.ContextState, this.coordSystem, this.points, false, this.clipState.extrusionOffset, this.clipState.drawContext.LineType, out addPlain);
            if (addPlain)
              PathShape.ExtrudedPathShape.ClipPolylineInto(new Polyline3D(false, this.points), this.clipState.clipper, this.clipState.depthOffset, this.clipState.outputList, ref this.clipState.allInside, ref this.clipState.anyClipped);
          }
          // A fresh pooled buffer is taken for the next strip.
          this.points = this.clipState.drawContext.GetPoints3DBuffer();
        }

        /// <summary>
        /// Passes the current strip on as closed; addPlain asks for the plain closed polyline to be
        /// clipped as well. The strip must be open, since points is not checked for null.
        /// </summary>
        internal void FlushClosedPoints()
        {
          bool addPlain;
          this.clipState.drawContext.PendingState.DrawPolylineToShapes(this.clipState.drawContext, this.clipState.filledPathCallback ?? (this.clipState.filledPathCallback = new Action<PolylineSet>(this.clipState.ClipFilledPathSecondary)), this.clipState.drawContext.ContextState, this.coordSystem, this.points, true, this.clipState.extrusionOffset, this.clipState.drawContext.LineType, out addPlain);
          if (addPlain)
            PathShape.ExtrudedPathShape.ClipPolylineInto(new Polyline3D(true, this.points), this.clipState.clipper, this.clipState.depthOffset, this.clipState.outputList, ref this.clipState.allInside, ref this.clipState.anyClipped);
          this.points = null;
        }

        /// <summary>
        /// Flushes any leftover strip as open at the end, through the third cached callback.
        /// </summary>
        internal void FlushPointsSecondary()
        {
          if (this.points != null)
          {
            bool addPlain;
            this.clipState.drawContext.PendingState.DrawPolylineToShapes(this.clipState.drawContext, this.clipState.filledPathAddCallbackSecondary ?? (this.clipState.filledPathAddCallbackSecondary = new Action<PolylineSet>(this.clipState.ClipFilledPathTertiary)), this.clipState.drawContext.ContextState, this.coordSystem, this.points, false, this.clipState.extrusionOffset, this.clipState.drawContext.LineType, out addPlain);
            if (addPlain)
              PathShape.ExtrudedPathShape.ClipPolylineInto(new Polyline3D(false, this.points), this.clipState.clipper, this.clipState.depthOffset, this.clipState.outputList, ref this.clipState.allInside, ref this.clipState.anyClipped);
          }
          this.points = null;
        }

        internal void AddPoint(Vector4D point)
        {
          // Drops the fourth component; a strip must be open.
          this.points.Add((Point3D) point);
        }
      }

      /// <summary>
      /// Used by the extruded EnsureBounds: grows object-space bounds by each point and the same
      /// point moved by the extrusion.
      /// </summary>
      internal sealed class ExtrudedBoundsBuffer
      {
        public Bounds3D bounds;
        public Vector4D offset;

        public ExtrudedBoundsBuffer()
        {
        }

        internal void ExpandBounds(Vector4D point)
        {
          this.bounds.Update(point);
          this.bounds.Update(point + this.offset);
        }
      }

      /// <summary>
      /// Receives one strip and whether it is closed.
      /// </summary>
      internal delegate void PolylineEmitter(IList<Point3D> points, bool closed);

      /// <summary>
      /// Receives one unbatched polygon to fill.
      /// </summary>
      internal delegate void PointListEmitter(IList<Point3D> points);

      /// <summary>
      /// Receives a batch of polygon subpaths and the fill mode for combining them.
      /// </summary>
      internal delegate void FilledPathEmitter(IList<IList<Point3D>> paths, FillMode fillMode);

      /// <summary>
      /// Holds the no-op delegate that the extruded bounds passes create once and reuse.
      /// </summary>
      internal static class NoOpDelegateCache
      {
        public static Action noOpAction;
      }
    }

    /// <summary>
    /// Shared by the draw-time buffer helpers of the plain shape.
    /// </summary>
    private sealed class ShapeDrawState
    {
      public IDrawer2D drawer;
      public PathShape shape;
      public DrawableDrawContext drawContext;

      public ShapeDrawState()
      {
      }
    }

    /// <summary>
    /// Collects 2D display points for the continuous draw. It is used directly for outlines and,
    /// through FillPathBuilder, for fills.
    /// </summary>
    private sealed class LineStripBuffer2D
    {
      /// <summary>
      /// Null between subpaths; the opening handler allocates it.
      /// </summary>
      public IList<Point2D> points;
      public PathShape.ShapeDrawState state;

      public LineStripBuffer2D()
      {
      }

      /// <summary>
      /// Assumes a subpath is open; a null buffer would fail here.
      /// </summary>
      internal void AddPoint(Point2D point)
      {
        this.points.Add(point);
      }

      internal void AddVectorPoint(Vector4D point)
      {
        this.points.Add((Point2D) point);
      }

      /// <summary>
      /// Draws pending points as an open line and starts a new buffer from GetPoints2DBuffer.
      /// </summary>
      internal void FlushOpenAndRestart()
      {
        // Any non-empty strip still pending was never closed, so it is drawn open before a pooled
        // 2D buffer replaces it.
        if (this.points != null && this.points.Count > 0)
          this.state.drawer.DrawLines(this.points, false);
        this.points = this.state.drawContext.GetPoints2DBuffer();
      }

      /// <summary>
      /// Draws the strip as a closed loop; it must be open, since points is not checked for null.
      /// </summary>
      internal void FlushClosedPath()
      {
        if (this.points.Count > 0)
          this.state.drawer.DrawLines(this.points, true);
        this.points = null;
      }

      /// <summary>
      /// Draws any leftover strip as open at the end and clears the buffer.
      /// </summary>
      internal void FlushOpenPath()
      {
        if (this.points != null && this.points.Count > 0)
          this.state.drawer.DrawLines(this.points, false);
        this.points = null;
      }

      /// <summary>
      /// Same as AddPoint; this is the sink wired to the unfilled continuous render.
      /// </summary>
      internal void AddPointSecondary(Point2D point)
      {
        this.points.Add(point);
      }

      /// <summary>
      /// Same steps as FlushOpenAndRestart.
      /// </summary>
      internal void FlushOpenAndRestartSecondary()
      {
        if (this.points != null && this.points.Count > 0)
          this.state.drawer.DrawLines(this.points, false);
        this.points = this.state.drawContext.GetPoints2DBuffer();
      }

      /// <summary>
      /// Same steps as FlushClosedPath.
      /// </summary>
      internal void FlushClosedPathSecondary()
      {
        if (this.points.Count > 0)
          this.state.drawer.DrawLines(this.points, true);
        this.points = null;
      }

      /// <summary>
      /// Same steps as FlushOpenPath.
      /// </summary>
      internal void FlushOpenPathSecondary()
      {
        if (this.points != null && this.points.Count > 0)
          this.state.drawer.DrawLines(this.points, false);
        this.points = null;
      }

      /// <summary>
      /// Same steps as AddVectorPoint.
      /// </summary>
      internal void AddVectorPointSecondary(Vector4D point)
      {
        this.points.Add((Point2D) point);
      }
    }

    /// <summary>
    /// Closes, fills and batches subpaths for the filled continuous draw, using LineStripBuffer2D's
    /// buffer as its current subpath.
    /// </summary>
    private sealed class FillPathBuilder
    {
      /// <summary>
      /// Counts subpaths started minus those finished without batching; it is reset to zero after a
      /// batched fill.
      /// </summary>
      public int openCount;
      public QuickList<IList<Point2D>> filledPaths;
      public PathShape.LineStripBuffer2D lineBuffer;

      public FillPathBuilder()
      {
      }

      /// <summary>
      /// A subpath left open is drawn as an open line first. A new QuickList is used rather than a
      /// pooled buffer because the list may be kept in filledPaths until the final flush.
      /// </summary>
      internal void BeginSubpath()
      {
        if (this.lineBuffer.points != null)
        {
          if (this.lineBuffer.points.Count > 0)
            this.lineBuffer.state.drawer.DrawLines(this.lineBuffer.points, false);
          --this.openCount;
          this.lineBuffer.points = null;
        }
        this.lineBuffer.points = new QuickList<Point2D>();
        ++this.openCount;
      }

      internal void EndSubpath()
      {
        // Three or more points form a fillable polygon; one or two points are drawn as an open
        // line instead.
        if (this.lineBuffer.points.Count > 2)
        {
          // The outline is drawn before the fill call when requested.
          if (this.lineBuffer.state.shape.drawOutline)
            this.lineBuffer.state.drawer.DrawLines(this.lineBuffer.points, true);
          if (this.lineBuffer.state.shape.batchFillPaths)
          {
            // Kept for the combined FillPath; openCount stays raised until FlushFilledPaths resets
            // it.
            this.filledPaths.Add(this.lineBuffer.points);
          }
          else
          {
            this.lineBuffer.state.drawer.FillLines(this.lineBuffer.points);
            --this.openCount;
          }
        }
        else
        {
          if (this.lineBuffer.points.Count > 0)
            this.lineBuffer.state.drawer.DrawLines(this.lineBuffer.points, false);
          --this.openCount;
        }
        // Cleared so the next BeginSubpath does not redraw this subpath as open.
        this.lineBuffer.points = null;
      }

      /// <summary>
      /// Runs after the last subpath: a subpath left open is drawn as an open line, then the batch
      /// is filled once with the shape's fill mode.
      /// </summary>
      internal void FlushFilledPaths()
      {
        if (this.lineBuffer.points != null)
        {
          if (this.lineBuffer.points.Count > 0)
            this.lineBuffer.state.drawer.DrawLines(this.lineBuffer.points, false);
          --this.openCount;
          this.lineBuffer.points = null;
        }
        // The order of the test matters: when batching is off filledPaths is null and is never
        // read.
        if (!this.lineBuffer.state.shape.batchFillPaths || this.filledPaths.Count <= 0)
          return;
        this.lineBuffer.state.drawer.FillPath(filledPaths, this.lineBuffer.state.shape.fillMode);
        this.openCount = 0;
        this.filledPaths.Clear();
      }
    }

    /// <summary>
    /// Follows FillPathBuilder step for step, with Alt-suffixed handler names.
    /// </summary>
    private sealed class FillPathBuilderAlt
    {
      public int openCount;
      public QuickList<IList<Point2D>> filledPaths;
      public PathShape.LineStripBuffer2D lineBuffer;

      public FillPathBuilderAlt()
      {
      }

      /// <summary>
      /// Same rules as FillPathBuilder.BeginSubpath.
      /// </summary>
      internal void BeginSubpathAlt()
      {
        if (this.lineBuffer.points != null)
        {
          if (this.lineBuffer.points.Count > 0)
            this.lineBuffer.state.drawer.DrawLines(this.lineBuffer.points, false);
          --this.openCount;
          this.lineBuffer.points = null;
        }
        this.lineBuffer.points = new QuickList<Point2D>();
        ++this.openCount;
      }

      /// <summary>
      /// Same rules as FillPathBuilder.EndSubpath: three or more points fill or batch, fewer are
      /// drawn open.
      /// </summary>
      internal void EndSubpathAlt()
      {
        if (this.lineBuffer.points.Count > 2)
        {
          if (this.lineBuffer.state.shape.drawOutline)
            this.lineBuffer.state.drawer.DrawLines(this.lineBuffer.points, true);
          if (this.lineBuffer.state.shape.batchFillPaths)
          {
            this.filledPaths.Add(this.lineBuffer.points);
          }
          else
          {
            this.lineBuffer.state.drawer.FillLines(this.lineBuffer.points);
            --this.openCount;
          }
        }
        else
        {
          if (this.lineBuffer.points.Count > 0)
            this.lineBuffer.state.drawer.DrawLines(this.lineBuffer.points, false);
          --this.openCount;
        }
        this.lineBuffer.points = null;
      }

      /// <summary>
      /// Same rules as FillPathBuilder.FlushFilledPaths.
      /// </summary>
      internal void FlushFilledPathsAlt()
      {
        if (this.lineBuffer.points != null)
        {
          if (this.lineBuffer.points.Count > 0)
            this.lineBuffer.state.drawer.DrawLines(this.lineBuffer.points, false);
          --this.openCount;
          this.lineBuffer.points = null;
        }
        if (!this.lineBuffer.state.shape.batchFillPaths || this.filledPaths.Count <= 0)
          return;
        this.lineBuffer.state.drawer.FillPath(filledPaths, this.lineBuffer.state.shape.fillMode);
        this.openCount = 0;
        this.filledPaths.Clear();
      }
    }

    /// <summary>
    /// Collects object-space 3D strips for the non-continuous draw, where the pending state applies
    /// the context's line type.
    /// </summary>
    private sealed class PlanarPointBuffer3D
    {
      public IList<Point3D> points;
      public PathShape.ShapeDrawState state;

      public PlanarPointBuffer3D()
      {
      }

      /// <summary>
      /// Hands pending points to PendingState.DrawPolyline as open with the line type, then takes a fresh buffer
      /// from GetPoints3DBuffer.
      /// </summary>
      internal void FlushOpenAndRestart()
      {
        // A pending non-empty strip is flushed as open, then a pooled 3D buffer is taken for the
        // next subpath.
        if (this.points != null && this.points.Count > 0)
          this.state.drawContext.PendingState.DrawPolyline(this.state.drawContext, this.state.drawer, this.points, false, this.state.drawContext.LineType);
        this.points = this.state.drawContext.GetPoints3DBuffer();
      }

      internal void FlushClosedPath()
      {
        // Passes the strip on as closed if it has points, then clears the buffer.
        if (this.points != null && this.points.Count > 0)
          this.state.drawContext.PendingState.DrawPolyline(this.state.drawContext, this.state.drawer, this.points, true, this.state.drawContext.LineType);
        this.points = null;
      }

      internal void FlushOpenPath()
      {
        // Passes any leftover strip on as open at the end.
        if (this.points != null && this.points.Count > 0)
          this.state.drawContext.PendingState.DrawPolyline(this.state.drawContext, this.state.drawer, this.points, false, this.state.drawContext.LineType);
        this.points = null;
      }

      internal void AddVectorPoint(Vector4D point)
      {
        // Drops the fourth component; a strip must be open.
        this.points.Add((Point3D) point);
      }
    }

    /// <summary>
    /// Used by GetWorldBounds when no flattening is needed: each raw point is transformed to 3D
    /// display space before it grows the bounds.
    /// </summary>
    private sealed class WorldBoundsAccumulator
    {
      public Bounds3D bounds;
      public Matrix4D matrix;

      public WorldBoundsAccumulator()
      {
      }

      internal void ExpandWorldBounds(Vector4D point)
      {
        this.bounds.Update(this.matrix.TransformTo3D(point));
      }
    }

    /// <summary>
    /// Shared state for the plain Clip: the clipper, the output list and the two result flags the
    /// helpers update by reference.
    /// </summary>
    private sealed class ClipState
    {
      public IClipper3D clipper;
      public int depthOffset;
      public DrawableList outputList;
      /// <summary>
      /// Starts true and is cleared as soon as any piece is clipped or falls outside.
      /// </summary>
      public bool allInside;
      public bool anyClipped;
      public PathShape shape;
      public DrawableDrawContext drawContext;
      public Matrix4D ocsToContext;

      public ClipState()
      {
      }
    }

    /// <summary>
    /// Collects context-space polylines for the filled clip. Each closed subpath is clipped as a
    /// polygon, either at once or in one batch.
    /// </summary>
    private sealed class PolygonClipBuffer
    {
      public Polyline3D currentPolyline;
      public IList<Polyline3D> polylines;
      public PathShape.ClipState clipState;

      public PolygonClipBuffer()
      {
      }

      /// <summary>
      /// Any polyline still pending was never closed, so it is clipped as an open line;
      /// ClipAndAddPolyline skips the null or empty one present before the first subpath.
      /// </summary>
      internal void AddSegment()
      {
        PathShape.ClipAndAddPolyline(this.clipState.clipper, this.currentPolyline, this.clipState.depthOffset, this.clipState.outputList, ref this.clipState.allInside, ref this.clipState.anyClipped);
        this.currentPolyline = new Polyline3D();
      }

      /// <summary>
      /// Marks the polyline closed; a polyline must be open, since it is not checked for null.
      /// </summary>
      internal void CloseSegment()
      {
                currentPolyline.Closed = true;
        if (this.clipState.shape.batchFillPaths)
        {
          this.polylines.Add(this.currentPolyline);
        }
        else
        {
          List<IList<Point3D>> polygons = new List<IList<Point3D>>();
          // The returned flag must be stored, because ClipPolygonInto does not take it by
          // reference.
          this.clipState.allInside = PathShape.ClipPolygonInto(this.clipState.clipper, this.clipState.allInside, polygons, this.currentPolyline);
          if (polygons.Count > 0)
          {
            // Something was emitted, so the result can no longer be Outside.
            this.clipState.anyClipped = false;
            this.clipState.outputList.Add(new PolygonSetDrawable(polygons, this.clipState.drawContext.ContextState.ContextCsDepthOffset, this.clipState.shape.isFilled, this.clipState.shape.fillMode));
          }
        }
        // Cleared so the next AddSegment does not clip this polygon again as an open line.
        this.currentPolyline = null;
      }

      internal void FinishPolylines()
      {
        // With batching, all closed polygons become one polygon set with the shape's fill mode;
        // without batching, only a leftover open polyline remains to be clipped.
        if (this.clipState.shape.batchFillPaths)
        {
          List<IList<Point3D>> polygons = new List<IList<Point3D>>();
          foreach (Polyline3D polyline in (IEnumerable<Polyline3D>) this.polylines)
            this.clipState.allInside = PathShape.ClipPolygonInto(this.clipState.clipper, this.clipState.allInside, polygons, polyline);
          if (polygons.Count > 0)
          {
            this.clipState.anyClipped = false;
            this.clipState.outputList.Add(new PolygonSetDrawable(polygons, this.clipState.drawContext.ContextState.ContextCsDepthOffset, this.clipState.shape.isFilled, this.clipState.shape.fillMode));
          }
          this.polylines.Clear();
        }
        else if (this.currentPolyline != null && this.currentPolyline.Count > 0)
        {
          PathShape.ClipAndAddPolyline(this.clipState.clipper, this.currentPolyline, this.clipState.depthOffset, this.clipState.outputList, ref this.clipState.allInside, ref this.clipState.anyClipped);
        }
        this.currentPolyline = null;
      }

      internal void AddPoint(Vector4D point)
      {
                // Points are converted into context space here, because this render call is not
                // given a matrix.
                currentPolyline.Add(this.clipState.ocsToContext.TransformTo3D(point));
      }
    }

    /// <summary>
    /// Collects every outline subpath, then clips each one through a ClippedPolylineDrawable at the
    /// end.
    /// </summary>
    private sealed class PolylineClipBuffer
    {
      public Polyline3D currentPolyline;
      public IList<Polyline3D> polylines;
      public PathShape.ClipState clipState;

      public PolylineClipBuffer()
      {
      }

      /// <summary>
      /// The new polyline is added to the list at once, so later points and the closed flag reach
      /// it through the shared reference.
      /// </summary>
      internal void StartPolyline()
      {
        this.currentPolyline = new Polyline3D();
        this.polylines.Add(this.currentPolyline);
      }

      internal void ClosePolyline()
      {
                currentPolyline.Closed = true;
      }

      /// <summary>
      /// Each non-empty polyline is wrapped with the shape's depth offset and clipped against the
      /// draw context. Inside keeps the wrapper, partly inside keeps the clipped result, and
      /// outside only clears allInside.
      /// </summary>
      internal void ClipPolylines()
      {
        foreach (Polyline3D polyline in (IEnumerable<Polyline3D>) this.polylines)
        {
          if (polyline.Count > 0)
          {
            ClippedPolylineDrawable drawable = new ClippedPolylineDrawable(new ClippedPolyline3D(polyline), this.clipState.shape.CsDepthOffset, new int[1] { int.MaxValue });
            IDrawable clipped;
            switch (drawable.Clip(this.clipState.drawContext, out clipped))
            {
              case InsideTestResult.Inside:
                this.clipState.outputList.Add(drawable);
                this.clipState.anyClipped = false;
                continue;
              case InsideTestResult.BothSides:
                this.clipState.allInside = false;
                this.clipState.anyClipped = false;
                this.clipState.outputList.Add(clipped);
                continue;
              case InsideTestResult.Outside:
                this.clipState.allInside = false;
                continue;
              default:
                continue;
            }
          }
        }
        // Cleared so a second finish would not emit the same polylines twice.
        this.polylines.Clear();
      }

      internal void AddPoint(Vector4D point)
      {
                // Points are added without a matrix, so they stay in the coordinates Render
                // delivers them in.
                currentPolyline.Add((Point3D) point);
      }
    }

    /// <summary>
    /// Used by the plain EnsureBounds when the epsilon is 0: grows object-space bounds by each raw
    /// path point.
    /// </summary>
    private sealed class BoundsAccumulator
    {
      public Bounds3D bounds;

      public BoundsAccumulator()
      {
      }

      internal void ExpandBounds(Vector4D point)
      {
        this.bounds.Update((Point3D) point);
      }
    }

    /// <summary>
    /// Holds the no-op delegate that the plain bounds passes create once and reuse.
    /// </summary>
    private static class NoOpCache
    {
      public static Action cachedNoOpAction;
    }
  }
}
