/*
 * Turns path output and wireframe geometry into drawable objects for a wireframe display.
 * WireframePathDrawer appends drawables to a list owned by the caller. Before a path, it inserts a
 * color setter only when the color differs from the last one it emitted. The point, polyline,
 * polygon, grid and polygon-set drawables hold points in their own object coordinates. Draw and
 * GetWorldBounds map those points through an OcsToDcs matrix. Clip hands back a replacement
 * drawable with an inside, outside or both-sides result, and moves points into context coordinates
 * only when the drawable's depth offset differs from the context's.
 */
using System;
using System.Collections.Generic;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.Model;
using QUAVIRA.Collections.Generic;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Drawing.Wireframe
{
  #region WireframePathDrawer

  /// <summary>
  /// Collects wireframe drawables into the list given at construction. It remembers the last
  /// emitted color, so consecutive paths of one color share a single color setter.
  /// </summary>
  class WireframePathDrawer : IPathDrawer
  {
    public WireframePathDrawer(DrawContext context, ColorHandling colorHandling,
      IList<IDrawable> drawables)
    {
      this.context = context;
      this.colorHandling = colorHandling;
      this.drawables = drawables;
    }

    /// <summary>
    /// Character outlines take the 2D path route with draw set to true, so any nonzero lineweight
    /// yields a widened PathShape.
    /// </summary>
    public void DrawCharPath(IShape2D shape, Matrix4D trans, Color color, bool noStroke,
      double lineweight)
    {
      DrawPath(shape, trans, color, noStroke, true, lineweight);
    }

    public void DrawPath(IShape4D path, Color color)
    {
      // An empty path adds nothing, not even a color setter, so the remembered color stays
      // unchanged.
      if (path.IsEmpty)
        return;
      CheckColorChange(color);
      IDrawable path3;
      // A FlatShape4D is wrapped as it is; any other 4D shape is converted by PathShape using the
      // draw context.
      if (path is FlatShape4D path2)
        path3 = new FlatShapeDrawable(path2);
      else
        path3 = PathShape.CreateFromShape4D(this.context, path);
      drawables.Add(path3);
    }

    public void DrawPath(IShape2D path, Matrix4D trans, Color color, bool noStroke, bool draw,
      double lineweight)
    {
      // A shape without segments is skipped before the color check, so it never emits a setter.
      if (!path.HasSegments)
        return;
      CheckColorChange(color);
      IDrawable p;
      // A zero lineweight keeps the outline as thin lines in a FlatShape4D built with the
      // transform. Any other value goes to PathShape, which receives the weight so the outline
      // gets width.
      if (lineweight == 0)
        p = new FlatShapeDrawable(new FlatShape4D(path, trans, noStroke));
      else
        p = PathShape.CreateFromShape2D(context, path, trans, noStroke, lineweight);
      drawables.Add(p);
    }

    /// <summary>
    /// Emits a LineWeightSetter only on the first call or when the weight changes; for example,
    /// weights 25, 25, 35 give two setters.
    /// </summary>
    void DrawLineWeight(short lineweight)
    {
      if (!currentLineweight.HasValue || lineweight != currentLineweight.Value)
      {
        drawables.Add(new LineWeightSetter(lineweight));
        currentLineweight = lineweight;
      }
    }

    /// <summary>
    /// Adds a setter when the color is the first one seen or differs from the last one. The
    /// remembered color is updated after every branch that does not throw.
    /// </summary>
    void CheckColorChange(Color color)
    {
      if (!currentColor.HasValue || color != currentColor.Value)
      {
        switch (colorHandling)
        {
          case ColorHandling.CorrectForBackgroundColor:
            drawables.Add(new ColorSetter(color));
            break;
          case ColorHandling.None:
            drawables.Add(new ColorSetter(color));
            break;
          // The requested color is not passed on here; a background-color setter is emitted
          // instead. The color is still remembered, so repeating it adds nothing.
          case ColorHandling.UseBackgroundColor:
            drawables.Add(new BackgroundColorSetter());
            break;
          case ColorHandling.IsBackgroundColor:
            drawables.Add(new ColorSetter(color));
            break;
          // Any other enum value stops drawing with an exception whose message includes the
          // unknown value.
          default:
            throw new Exception(StringLookup.GetString(98159) + colorHandling +
              StringLookup.GetString(98060));
        }
        currentColor = color;
      }
    }

    public bool IsSeparateCharDrawingPreferred()
    {
      return true;
    }
    DrawContext context;
    ColorHandling colorHandling;
    IList<IDrawable> drawables;
    /// <summary>
    /// Stays null until the first color check, so the first drawn path always gets a color setter.
    /// </summary>
    Color? currentColor;
    short? currentLineweight;
  }

  #endregion WireframePathDrawer

  #region PointDrawable

  /// <summary>
  /// A single point that draws as a dot and also acts as its own bounds drawable and drawable
  /// factory.
  /// </summary>
  class PointDrawable : IDrawable, IDrawableWithOptionalBounds, IDrawableFactory
  {
    public PointDrawable() : this(Point3D.Origin)
    {
    }

    public PointDrawable(Point3D coord)
    {
      this.coord = coord;
    }

    public Point3D Point
    {
      get { return coord; }
      set { coord = value; }
    }

    #region IDrawable Members

    public int CsDepthOffset
    {
      get { return 0; }
    }

    /// <summary>
    /// The point itself serves as its exact bounds, so nothing is cached.
    /// </summary>
    public IBounds3D GetBounds(DrawableDrawContext context, out bool isExact)
    {
      isExact = true;
      return coord;
    }

    public void Draw(DrawableDrawContext drawContext, IDrawer2D drawer)
    {
      Matrix4D matrix = drawContext.CurrentCoordSystem.OcsToDcs;
      Point2D point2D = matrix.TransformTo2D(coord);
      // The dot is drawn at the projected position without applying any lineweight.
      drawer.DrawDotWithoutLineWeight(point2D);
    }

    public void GetWorldBounds(DrawableDrawContext drawContext, Bounds3D wb, bool isSingleEntity)
    {
      Matrix4D matrix = drawContext.CurrentCoordSystem.OcsToDcs;
      wb.Update(matrix.Transform(coord));
    }

    public InsideTestResult Clip(DrawableDrawContext drawContext, out IDrawable clipped)
    {
      InsideTestResult result;
      // Without a context state or clipper, the point is kept whole.
      IClipper3D clipper = drawContext.ContextState?.Clipper;
      if (clipper == null)
      {
        clipped = this;
        result = InsideTestResult.Inside;
      }
      else
      {
        Matrix4D matrix = drawContext.ContextState.OcsToContextCs;
        // When the depth offsets match, the point is already in context coordinates; otherwise
        // OcsToContextCs maps it. A point is either inside or outside, never BothSides.
        Point3D point = (CsDepthOffset == drawContext.ContextState.ContextCsDepthOffset) ?
          coord : matrix.Transform(coord);
        if (clipper.IsInside(point))
        {
          clipped = this;
          result = InsideTestResult.Inside;
        }
        else
        {
          clipped = EmptyDrawable.Empty;
          result = InsideTestResult.Outside;
        }
      }
      return result;
    }

    public IDrawable BoundsDrawable
    {
      get { return this; }
    }

    public IBounds3D Bounds => coord;

    /// <summary>
    /// Keeps the point when clipping is already required, when there is no clip square, or when the
    /// projected point is not outside the square. hasToClip is only read here.
    /// </summary>
    public bool ClipTest(DrawableDrawContext context, ref bool hasToClip)
    {
      Matrix4D inTransView = context.CurrentCoordSystem.OcsToViewClipCs.Matrix;
      Point2D v = inTransView.TransformTo2D(coord);

      return hasToClip || context.ClipSquare == null ||
             context.ClipSquare.ClipTest(v) != InsideTestResult.Outside;
    }

    #endregion

    #region IDrawableFactory Members

    /// <summary>
    /// The factory instance wraps this point as a bounds-only instance.
    /// </summary>
    IDrawableInstance IDrawableFactory.CreateInstance(DrawableDrawContext context)
    {
      return new EmptyDrawableInstance.BoundsWrapperInstance(this);
    }

    #endregion

    Point3D coord;
  }

  #endregion PointDrawable

  #region PolylineDrawable

  /// <summary>
  /// Stores shared vertices in Points and, in Loops, closed sequences of edges that refer to those
  /// vertices by index.
  /// </summary>
  class PolylineDrawable : DrawableBase
  {
    public PolylineDrawable()
    {
      points = new List<Point3D>();
      loops = new List<PolylineLoop>();
    }

    public PolylineDrawable(int pointCapacity, int loopCapacity)
    {
      points = new List<Point3D>(pointCapacity);
      loops = new List<PolylineLoop>(loopCapacity);
    }

    public List<Point3D> Points
    {
      get { return points; }
    }

    public List<PolylineLoop> Loops
    {
      get { return loops; }
    }

    public override int CsDepthOffset
    {
      get { return 0; }
    }

    public override IBounds3D Bounds
    {
      get { return bounds; }
    }

    public override bool ClipTest(DrawableDrawContext context, ref bool hasToClip)
    {
      return DrawableBase.TestBounds(context, this, ref hasToClip);
    }

    public override IBounds3D GetBounds(DrawableDrawContext context, out bool isExact)
    {
      isExact = true;
      // The oriented box is built once from all points, including any that no edge uses, and is
      // then reused.
      if (bounds == null)
        bounds = OrientedBox3D.FromPoints(points);
      return bounds;
    }

    public override InsideTestResult Clip(DrawableDrawContext drawContext, out IDrawable clipped)
    {
      IClipper3D clipper = drawContext.ContextState?.Clipper;
      if (clipper == null)
      {
        clipped = this;
        return InsideTestResult.Inside;
      }
      bool allInside = true;
      bool allOutside = true;
      int depthOffset = drawContext.ContextState.ContextCsDepthOffset;
      DrawableList drawables = new DrawableList(depthOffset);
      Polyline3D polyline = new Polyline3D();
      bool isAlreadyCorrectCs = (CsDepthOffset == drawContext.ContextState.ContextCsDepthOffset);
      // With differing depth offsets, transformed copies are appended in the order of points. A
      // VertexIndex then picks the moved copy of the same vertex.
      IList<Point3D> contextPoints = isAlreadyCorrectCs ? points : drawContext.GetPoints3DBuffer();
      Matrix4D ocsToCCs = drawContext.ContextState.OcsToContextCs;
      if (!isAlreadyCorrectCs)
      {
        foreach (Point3D point in points)
          contextPoints.Add(ocsToCCs.Transform(point));
      }
      foreach (PolylineLoop loop in loops)
      {
        if (loop.Edges.Count > 0)
        {
          // Starting from the last edge closes the loop. For example, edges at vertices 0, 1, 2
          // give the segments 2→0, 0→1 and 1→2.
          PolylineEdge prev = loop.Edges[loop.Edges.Count - 1];
          // An index at or past the point count gives NaN, which suppresses both segments touching
          // that vertex.
          bool isPrevSegmentOk = prev.VertexIndex < points.Count;
          Point3D p1 = isPrevSegmentOk ? contextPoints[prev.VertexIndex] : Point3D.NaN;
          bool p1IsVisible = prev.IsVisible;

          foreach (PolylineEdge curr in loop.Edges)
          {
            bool isCurrSegmentOk = curr.VertexIndex < points.Count;
            Point3D p2 = isCurrSegmentOk ? contextPoints[curr.VertexIndex] : Point3D.NaN;

            // A segment runs from the previous vertex to this one. It is used only when both
            // indices are in range and the previous edge is visible, so an edge's IsVisible flag
            // governs the segment that starts at its vertex.
            if (isPrevSegmentOk && isCurrSegmentOk && p1IsVisible)
            {
              polyline.Add(p1);
              polyline.Add(p2);
              // Each segment is clipped as its own two-point polyline. The results across all
              // loops accumulate in allInside and allOutside, which SelectInsideResult turns into
              // the final result and clipped drawable.
              ClipHelper.AddClippedPolyline(clipper, polyline, depthOffset, drawables,
                ref allInside, ref allOutside);
              polyline.Clear();
            }

            isPrevSegmentOk = isCurrSegmentOk;
            p1 = p2;
            p1IsVisible = curr.IsVisible;
          }
        }
      }
      return ClipHelper.SelectInsideResult(allInside, allOutside, this, drawables, out clipped);
    }

    public override void Draw(DrawableDrawContext dc, IDrawer2D drawer)
    {
      Matrix4D ocsToDcs = dc.CurrentCoordSystem.OcsToDcs;
      IList<Point2D> points2D = dc.GetPoints2DBuffer();
      // All vertices are projected once, in index order, so edge indices address the 2D buffer
      // directly.
      for (int i = 0, n = points.Count; i < n; i++)
        points2D.Add(ocsToDcs.TransformTo2D(points[i]));
      foreach (PolylineLoop loop in loops)
      {
        if (loop.Edges.Count > 0)
        {
          PolylineEdge prev = loop.Edges[loop.Edges.Count - 1];
          bool isPrevSegmentOk = prev.VertexIndex < points2D.Count;
          Point2D p1 = isPrevSegmentOk ? points2D[prev.VertexIndex] : Point2D.NaN;
          bool p1IsVisible = prev.IsVisible;

          foreach (PolylineEdge curr in loop.Edges)
          {
            bool isCurrSegmentOk = curr.VertexIndex < points2D.Count;
            Point2D p2 = isCurrSegmentOk ? points2D[curr.VertexIndex] : Point2D.NaN;

            // Uses the same visibility and range rule as Clip, so drawn and clipped segments
            // match.
            if (isPrevSegmentOk && isCurrSegmentOk && p1IsVisible)
              drawer.DrawLine(p1, p2);

            isPrevSegmentOk = isCurrSegmentOk;
            p1 = p2;
            p1IsVisible = curr.IsVisible;
          }
        }
      }
    }

    public override void GetWorldBounds(DrawableDrawContext dc, Bounds3D b, bool isSingleEntity)
    {
      Matrix4D ocsToDcs = dc.CurrentCoordSystem.OcsToDcs;
      IList<Point3D> points3D = dc.GetPoints3DBuffer();
      // Unlike GetBounds, which uses every point, only the vertices of segments that would be
      // drawn enlarge these bounds.
      for (int i = this.points.Count, j = 0; j < i; j++)
        points3D.Add(ocsToDcs.Transform(this.points[j]));
      foreach (var loop in loops)
      {
        if (loop.Edges.Count > 0)
        {
          PolylineEdge prev = loop.Edges[loop.Edges.Count - 1];
          bool isPrevSegmentOk = prev.VertexIndex < points3D.Count;
          Point3D p1 = isPrevSegmentOk ? points3D[prev.VertexIndex] : Point3D.NaN;
          bool p1IsVisible = prev.IsVisible;

          foreach (var curr in loop.Edges)
          {
            bool isCurrSegmentOk = curr.VertexIndex < points3D.Count;
            Point3D p2 = isCurrSegmentOk ? points3D[curr.VertexIndex] : Point3D.NaN;

            if (isPrevSegmentOk && isCurrSegmentOk && p1IsVisible)
            {
              b.Update(p1);
              b.Update(p2);
            }

            isPrevSegmentOk = isCurrSegmentOk;
            p1 = p2;
            p1IsVisible = curr.IsVisible;
          }
        }
      }
    }

    /// <summary>
    /// One closed loop of edges; an empty loop is skipped by every traversal.
    /// </summary>
    internal class PolylineLoop
    {
      internal List<PolylineEdge> Edges
      {
        get { return edges; }
      }
      List<PolylineEdge> edges = new List<PolylineEdge>();
    }

    /// <summary>
    /// One loop entry: the index of its start vertex in Points, and whether the segment leaving
    /// that vertex is drawn.
    /// </summary>
    internal class PolylineEdge
    {
      public PolylineEdge()
      {
      }

      public PolylineEdge(int vertexIndex, bool isVisible)
      {
        this.vertexIndex = vertexIndex;
        this.isVisible = isVisible;
      }

      public int VertexIndex
      {
        get { return vertexIndex; }
        set { vertexIndex = value; }
      }

      public bool IsVisible
      {
        get { return isVisible; }
        set { isVisible = value; }
      }

      int vertexIndex;
      bool isVisible;
    }

    List<Point3D> points;
    List<PolylineLoop> loops;
    IBounds3D bounds;
  }

  #endregion PolylineDrawable

  #region PolygonDrawable

  /// <summary>
  /// A filled polygon whose points may belong to a coordinate system at a depth offset other than
  /// zero.
  /// </summary>
  class PolygonDrawable : DrawableBase
  {
    public PolygonDrawable()
    {
    }

    public PolygonDrawable(IList<Point3D> points)
    {
      this.points = points;
    }

    public PolygonDrawable(IList<Point3D> points, int csDepthOffset)
    {
      this.points = points;
      this.csDepthOffset = csDepthOffset;
    }

    public PolygonDrawable(IList<Point3D> points, int csDepthOffset, IBounds3D bounds)
    {
      this.points = points;
      this.csDepthOffset = csDepthOffset;
      this.bounds = bounds;
    }

    public IList<Point3D> Points
    {
      get { return points; }
      set { points = value; }
    }

    public override int CsDepthOffset
    {
      get { return csDepthOffset; }
    }

    public override IBounds3D Bounds
    {
      get { return bounds; }
    }

    public override bool ClipTest(DrawableDrawContext context, ref bool hasToClip)
    {
      return DrawableBase.TestBounds(context, this, ref hasToClip);
    }

    public override IBounds3D GetBounds(DrawableDrawContext context, out bool isExact)
    {
      isExact = true;
      // Supplied bounds are kept as they are; otherwise an oriented box is built once from the
      // points.
      if (bounds == null)
        bounds = OrientedBox3D.FromPoints(points);
      return bounds;
    }

    public override void Draw(DrawableDrawContext context, IDrawer2D drawer)
    {
      // Projects through the coordinate system at the polygon's own depth offset, then fills the
      // outline.
      Matrix4D matrix = context.GetRelativeCoordSystem(csDepthOffset).OcsToDcs;
      IList<Point2D> points2D = context.GetPoints2DBuffer();
      for (int i = points.Count, j = 0; j < i; j++)
        points2D.Add(matrix.TransformTo2D(points[j]));
      drawer.FillLines(points2D);
    }

    public override void GetWorldBounds(DrawableDrawContext context, Bounds3D wb, bool isSingleEntity)
    {
      Matrix4D matrix = context.GetRelativeCoordSystem(csDepthOffset).OcsToDcs;
      for (int i = points.Count, j = 0; j < i; j++)
        wb.Update(matrix.Transform(points[j]));
    }

    public override InsideTestResult Clip(DrawableDrawContext drawContext, out IDrawable clipped)
    {
      IClipper3D clipper = drawContext.ContextState?.Clipper;
      if (clipper == null)
      {
        clipped = this;
        return InsideTestResult.Inside;
      }
      bool isClipped;
      IList<Point3D> polygon = points;
      // Only when offsets differ is the outline wrapped with the matrix for its own offset, so the
      // clipper always sees context coordinates.
      if (csDepthOffset != drawContext.ContextState.ContextCsDepthOffset)
      {
        Matrix4D matrix = drawContext.ContextState.GetOcsToContextCs(csDepthOffset);
        polygon = new Polygon3D(matrix, points);
      }
      var clippedShapes = clipper.ClipPolygon(polygon, out isClipped);
      InsideTestResult result;
      // An unclipped polygon is kept whole. An empty piece list means it lies entirely outside.
      if (!isClipped)
      {
        clipped = this;
        result = InsideTestResult.Inside;
      }
      else if (clippedShapes.Count == 0)
      {
        clipped = EmptyDrawable.Empty;
        result = InsideTestResult.Outside;
      }
      else
      {
        // Pieces are already in context coordinates, so they and their list carry the context
        // depth offset.
        DrawableList drawables = new DrawableList(drawContext.ContextState.ContextCsDepthOffset);
        clipped = drawables;
        foreach (var shape in clippedShapes)
        {
          Bounds3D wb = new Bounds3D();
          // Each piece gets axis-aligned bounds from its points, so its GetBounds never needs to
          // build an oriented box.
          wb.Update(shape);
          drawables.Add(
            new PolygonDrawable(shape, drawContext.ContextState.ContextCsDepthOffset, wb));
        }
        result = InsideTestResult.BothSides;
      }
      return result;
    }

    IList<Point3D> points;
    int csDepthOffset;
    IBounds3D bounds;
  }

  #endregion PolygonDrawable

  #region GridDrawable

  /// <summary>
  /// A mesh of points drawn as lines along both grid directions.
  /// </summary>
  class GridDrawable : DrawableBase
  {
    /// <summary>
    /// nFirst closes the lines that run along the second index, and mFirst closes those along the
    /// first index.
    /// </summary>
    public GridDrawable(Point3D[,] points, bool mFirst, bool nFirst)
    {
      this.points = points;
      this.mFirst = mFirst;
      this.nFirst = nFirst;
    }

    public Point3D[,] Points
    {
      get { return points; }
    }

    public override int CsDepthOffset
    {
      get { return 0; }
    }

    public override IBounds3D Bounds
    {
      get { return bounds; }
    }

    public override bool ClipTest(DrawableDrawContext context, ref bool hasToClip)
    {
      return DrawableBase.TestBounds(context, this, ref hasToClip);
    }

    public override IBounds3D GetBounds(DrawableDrawContext context, out bool isExact)
    {
      isExact = true;
      // Axis-aligned bounds over every grid point are computed once and cached.
      if (bounds == null)
      {
        Bounds3D b = new Bounds3D();
        int mLength = points.GetLength(0);
        int nLength = points.GetLength(1);
        for (int m = 0; m < mLength; m++)
          for (int n = 0; n < nLength; n++)
            b.Update(points[m, n]);
        bounds = b;
      }
      return bounds;
    }

    public override InsideTestResult Clip(DrawableDrawContext drawContext, out IDrawable clipped)
    {
      IClipper3D clipper = drawContext.ContextState?.Clipper;
      if (clipper == null)
      {
        clipped = this;
        return InsideTestResult.Inside;
      }
      bool m, n;
      // m and n sit in the positions that PolylineDrawable.Clip fills with allInside and
      // allOutside. They accumulate over every row and column.
      m = n = true;
      int depthOffset = drawContext.ContextState.ContextCsDepthOffset;
      DrawableList drawables = new DrawableList(depthOffset);
      Polyline3D polyline = new Polyline3D();
      bool isAlreadyCorrectCs = (CsDepthOffset == drawContext.ContextState.ContextCsDepthOffset);
      Matrix4D ocsToCCs = drawContext.ContextState.OcsToContextCs;
      // For a 3 by 4 grid, three polylines of four points are clipped first, then four polylines
      // of three points.
      int iCount = points.GetLength(0);
      int jCount = points.GetLength(1);
      for (int i = 0; i < iCount; i++)
      {
        for (int j = 0; j < jCount; j++)
        {
          Point3D p = points[i, j];
          polyline.Add(isAlreadyCorrectCs ? p : ocsToCCs.Transform(p));
        }
        // Row polylines vary the second index, so nFirst decides whether each one closes back to
        // its first point.
        polyline.Closed = nFirst;
        ClipHelper.AddClippedPolyline(clipper, polyline, depthOffset, drawables,
          ref m, ref n);
        polyline.Clear();
      }
      for (int j = 0; j < jCount; j++)
      {
        for (int i = 0; i < iCount; i++)
        {
          Point3D p = points[i, j];
          polyline.Add(isAlreadyCorrectCs ? p : ocsToCCs.Transform(p));
        }
        // Column polylines vary the first index and close when mFirst is set.
        polyline.Closed = mFirst;
        ClipHelper.AddClippedPolyline(clipper, polyline, depthOffset, drawables,
          ref m, ref n);
        polyline.Clear();
      }
      return ClipHelper.SelectInsideResult(m, n, this, drawables, out clipped);
    }

    public override void Draw(DrawableDrawContext dc, IDrawer2D drawer)
    {
      Matrix4D ocsToDcs = dc.CurrentCoordSystem.OcsToDcs;
      IList<Point2D> points2D = dc.GetPoints2DBuffer();
      int mCount = points.GetLength(0);
      int nCount = points.GetLength(1);
      for (int m = 0; m < mCount; m++)
      {
        for (int n = 0; n < nCount; n++)
        {
          points2D.Add(ocsToDcs.TransformTo2D(points[m, n]));
        }
        // The shared 2D buffer is cleared after each line so the next row starts empty.
        drawer.DrawLines(points2D, nFirst);
        points2D.Clear();
      }
      for (int n = 0; n < nCount; n++)
      {
        for (int m = 0; m < mCount; m++)
        {
          points2D.Add(ocsToDcs.TransformTo2D(points[m, n]));
        }
        // Columns follow the same pattern as rows, with closure taken from mFirst.
        drawer.DrawLines(points2D, mFirst);
        points2D.Clear();
      }
    }

    public override void GetWorldBounds(DrawableDrawContext context, Bounds3D b, bool isSingleEntity)
    {
      Matrix4D ocsToDcs = context.CurrentCoordSystem.OcsToDcs;
      int mCount = points.GetLength(0);
      int nCount = points.GetLength(1);
      for (int m = 0; m < mCount; m++)
      {
        for (int n = 0; n < nCount; n++)
        {
          // Every grid point enlarges the bounds, since all rows and columns are drawn.
          b.Update(ocsToDcs.Transform(points[m, n]));
        }
      }
    }

    Point3D[,] points;
    bool mFirst;
    bool nFirst;
    IBounds3D bounds;
  }

  #endregion GridDrawable

  #region PolygonSetDrawable

  /// <summary>
  /// A set of contours filled together, so holes and overlaps follow the fill mode.
  /// </summary>
  class PolygonSetDrawable : DrawableBase
  {
    public PolygonSetDrawable()
    {
    }

    public PolygonSetDrawable(int csDepthOffset)
    {
      this.csDepthOffset = csDepthOffset;
    }

    public PolygonSetDrawable(IList<IList<Point3D>> contours, int csDepthOffset, bool closed,
      FillMode fillMode)
    {
      this.contours = contours;
      this.csDepthOffset = csDepthOffset;
      this.closed = closed;
      this.fillMode = fillMode;
    }

    public PolygonSetDrawable(IList<IList<Point2D>> contours, int csDepthOffset, bool closed,
      FillMode fillMode)
    {
      // Each 2D contour is wrapped as a Polygon3D, so the stored contours are always 3D.
      this.contours = new List<IList<Point3D>>(contours.Count);
      foreach (var points in contours)
        this.contours.Add(new Polygon3D(points));
      this.csDepthOffset = csDepthOffset;
      this.closed = closed;
      this.fillMode = fillMode;
    }

    public PolygonSetDrawable(IList<IList<Point3D>> contours, int csDepthOffset, bool closed,
      FillMode fillMode,
      IBounds3D bounds)
    {
      this.contours = contours;
      this.csDepthOffset = csDepthOffset;
      this.closed = closed;
      this.fillMode = fillMode;
      this.bounds = bounds;
    }

    public IList<IList<Point3D>> Contours
    {
      get { return contours; }
      set { contours = value; }
    }

    public bool Closed
    {
      get { return closed; }
      set { closed = value; }
    }

    public FillMode FillMode
    {
      get => fillMode;
      set => fillMode = value;
    }

    public override int CsDepthOffset
    {
      get { return csDepthOffset; }
    }

    public override IBounds3D Bounds
    {
      get { return bounds; }
    }

    public override bool ClipTest(DrawableDrawContext context, ref bool hasToClip)
    {
      return DrawableBase.TestBounds(context, this, ref hasToClip);
    }

    public override IBounds3D GetBounds(DrawableDrawContext context, out bool isExact)
    {
      isExact = true;
      if (bounds == null)
      {
        // Contours are concatenated into one list, sized in advance, so the oriented box covers
        // every contour at once.
        int n = 0;
        foreach (var points in contours)
          n += points.Count;
        List<Point3D> all = new List<Point3D>(n);
        foreach (var points in contours)
          all.AddRange(points);
        bounds = OrientedBox3D.FromPoints(all);
      }
      return bounds;
    }

    public override void Draw(DrawableDrawContext context, IDrawer2D drawer)
    {
      // Every contour becomes its own 2D list, and all are filled in one call, so the fill mode
      // decides how they combine.
      Matrix4D ocsToDcs = context.GetRelativeCoordSystem(csDepthOffset).OcsToDcs;
      QuickList<IList<Point2D>> lists = new QuickList<IList<Point2D>>();
      for (int j = contours.Count, j1 = 0; j1 < j; j1++)
      {
        QuickList<Point2D> points2D = new QuickList<Point2D>();
        var points3D = contours[j1];
        for (int i = 0; i < points3D.Count; i++) points2D.Add(ocsToDcs.TransformTo2D(points3D[i]));
        lists.Add(points2D);
      }

      drawer.FillPath(lists, fillMode);
    }

    public override void GetWorldBounds(DrawableDrawContext context, Bounds3D b, bool isSingleEntity)
    {
      Matrix4D ocsToDcs = context.GetRelativeCoordSystem(csDepthOffset).OcsToDcs;
      for (int j = contours.Count, j1 = 0; j1 < j; j1++)
      {
        var points = contours[j1];
        for (int i = 0; i < points.Count; i++) b.Update(ocsToDcs.Transform(points[i]));
      }
    }

    public override InsideTestResult Clip(DrawableDrawContext drawContext, out IDrawable clipped)
    {
      IClipper3D clipper = drawContext.ContextState?.Clipper;
      if (clipper == null)
      {
        clipped = this;
        return InsideTestResult.Inside;
      }
      bool isClipped;
      List<IList<Point3D>> shapes = new List<IList<Point3D>>();
      // Becomes false as soon as any contour reports that the clipper cut it.
      bool isFullyInsideAll = true;
      bool isAlreadyCorrectCs = (csDepthOffset == drawContext.ContextState.ContextCsDepthOffset);
      // The identity matrix is a placeholder that is never applied when the offsets match, because
      // the contours are used as they are.
      Matrix4D ocsToCCs = isAlreadyCorrectCs ?
        Matrix4D.Identity : drawContext.ContextState.GetOcsToContextCs(csDepthOffset);
      foreach (var points in contours)
      {
        IList<Point3D> polygon = points;
        if (!isAlreadyCorrectCs)
          polygon = new Polygon3D(ocsToCCs, points);
        // Each contour is clipped separately, and its pieces are copied into the shared result
        // list.
        var clippedShapes = clipper.ClipPolygon(polygon, out isClipped);

        foreach (var shape in clippedShapes)
          shapes.Add(new Polygon3D(shape));

        if (isClipped)
          isFullyInsideAll = false;
      }
      InsideTestResult result;
      // If no contour was cut, the gathered pieces are discarded and this drawable is kept.
      if (isFullyInsideAll)
      {
        clipped = this;
        result = InsideTestResult.Inside;
      }
      else if (shapes.Count == 0)
      {
        clipped = EmptyDrawable.Empty;
        result = InsideTestResult.Outside;
      }
      else
      {
        // The clipped set keeps the closed flag and fill mode. It carries the context depth offset
        // because its points are now in context coordinates.
        clipped = new PolygonSetDrawable(shapes, drawContext.ContextState.ContextCsDepthOffset,
          closed, this.fillMode);
        result = InsideTestResult.BothSides;
      }
      return result;
    }

    IList<IList<Point3D>> contours;
    bool closed;
    int csDepthOffset;
    IBounds3D bounds;
    /// <summary>
    /// Winding is the fill rule used when no constructor or setter provides another one.
    /// </summary>
    FillMode fillMode = FillMode.Winding;
  }

  #endregion PolygonSetDrawable
}
