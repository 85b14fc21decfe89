using System;
using System.Collections.Generic;
using QUAVIRA.Collections.Generic;
using QUAVIRA.Drawing;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Drawing.Wireframe
{
  /// <summary>
  /// A polyline with clipping information that can be drawn.
  /// </summary>
  public class ClippedPolylineDrawable : Drawable
  {
    /// <summary>
    /// Constructor to be used by serializer.
    /// </summary>
    public ClippedPolylineDrawable()
    {
    }

    /// <summary>
    /// Initialize instance with properties.
    /// </summary>
    /// <param name="polyline">The (clipped) polyline to be drawn.</param>
    /// <param name="lineTypeShapeRangeLengths">
    /// The ranges lengths of non-invisible line type shape elements, or
    /// <see langword="null"/> for no shape dividers.
    /// </param>
    public ClippedPolylineDrawable(ClippedPolyline3D polyline,
      IList<int> lineTypeShapeRangeLengths)
      : this(polyline, lineTypeShapeRangeLengths, null)
    {
    }

    /// <summary>
    /// Initialize instance with properties.
    /// </summary>
    /// <param name="polyline">The (clipped) polyline to be drawn.</param>
    /// <param name="lineTypeShapeRangeLengths">
    /// The ranges lengths of non-invisible line type shape elements, or
    /// <see langword="null"/> for no shape dividers.
    /// </param>
    /// <param name="bounds">
    /// The world-aligned bounds of the polyline, if known beforehand.
    /// </param>
    public ClippedPolylineDrawable(ClippedPolyline3D polyline,
      IList<int> lineTypeShapeRangeLengths, IBounds3D bounds)
    {
      m_polyline = polyline;
      m_lineTypeShapeRangeLengths = lineTypeShapeRangeLengths;
      Bounds = bounds;
    }

    /// <summary>
    /// The (WCS) polyline to be drawn. This can be clipped or not.
    /// </summary>
    public ClippedPolyline3D Polyline
    {
      get { return m_polyline; }
      set { m_polyline = value; }
    }

    /// <summary>
    /// The polyline points, in WCS. This can be clipped or not.
    /// </summary>
    private ClippedPolyline3D m_polyline;

    /// <summary>
    /// The lengths of the index ranges of non-trivial/invisible line
    /// type shape element ranges.
    /// </summary>
    private IList<int> m_lineTypeShapeRangeLengths;

    /// <summary>
    /// The lengths of the index ranges of non-trivial/invisible line
    /// type shape element ranges, or <see langword="null"/> if there
    /// are no shape dividers.
    /// </summary>
    public IList<int> LineTypeShapeRangeLengths
    {
      get { return m_lineTypeShapeRangeLengths; }
      set { m_lineTypeShapeRangeLengths = value; }
    }

    /// <summary>
    /// Member to be used for line type shape dividers specifying all
    /// shapes as being filled.
    /// </summary>
    public static IList<int> AllLineTypeShapes = new int[] { int.MaxValue };

    /// <inheritdoc />
    public override void CalculateBounds(DrawableDrawContext drawContext)
    {
      // Bounds given to the constructor are kept, and computed bounds are never recomputed once
      // set.
      if (Bounds == null)
      {
        List<Point3D> points = new List<Point3D>();
        // A clipped polyline collects no points here, so its Bounds stay null unless they were
        // passed to the constructor.
        if (!m_polyline.IsClipped)
        {
          // Non-clipped, so collect the vertices to calculate the bounds from.
          m_polyline.IterateNonClippedVertices(points.Add);
        }

        if (points.Count > 0)
        {
          Bounds = OrientedBox3D.FromPoints(points);
          // Returns null when the line type has no shapes, in which case the plain oriented box is
          // kept.
          IBounds3D dilatedBounds = GetLineTypeBoundsExpansion(drawContext, Bounds);
          if (dilatedBounds != null)
          {
            Bounds = dilatedBounds;
          }
        }
      }
    }

    /// <inheritdoc />
    public override void Draw(DrawableDrawContext drawContext, IDrawer2D drawer,
      bool skipClipTest)
    {
      Matrix4D worldToClip = drawContext.OcsToClipTransform;
      if (Bounds != null)
      {
        if (skipClipTest || drawContext.ClipSquare == null ||
          drawContext.ClipSquare.ClipTest(worldToClip, Bounds) != InsideTestResult.Outside)
        {
          // Draw polyline.
          if (drawContext.LineType.Elements.Count < 2)
          {
            // Continuous line, simply draw it.
            Matrix4D ocsToClipTransform = drawContext.Transform;
            // The buffer belongs to the draw context; it must be empty and handed back through
            // StorePointBuffer2D before leaving this branch.
            IList<Point2D> points = drawContext.GetOcsPointBuffer2D();
            // Treat the polyline vertices one by one.
            int vertexCount = m_polyline.Polyline.Count;
            int count = vertexCount;
            // One extra pass wraps back to the first vertex through the modulo below, e.g. 4
            // vertices give i = 0..4 and the last index 4 % 4 = 0.
            if (m_polyline.Polyline.Closed)
            {
              // For closed polylines, make sure we iterate vertices one more
              // time, so we close it properly.
              count++;
            }
            for (int i = 0; i < count; i++)
            {
              Point3D point = m_polyline.Polyline[i % vertexCount];
              // The Closed flag is masked off so that points carrying it still match the cases
              // below.
              switch (m_polyline.PointTypes[i % vertexCount] & ~ClipPointType.Closed)
              {
                // A clipped point ends any pending run and is marked by a dot. Runs are closed
                // only when the whole polyline tested Inside and is closed.
                case ClipPointType.IsClipped:
                  if (points.Count > 0)
                  {
                    // Draw points layer. Close the polyline only when complete.
                    drawer.DrawLines(points, m_polyline.InsideTestResult == InsideTestResult.Inside &&
                      m_polyline.Polyline.Closed);
                    points.Clear();
                  }
                  drawer.DrawDot(ocsToClipTransform.TransformTo2D(point));
                  break;
                case ClipPointType.IsHidden:
                  points.Add(ocsToClipTransform.TransformTo2D(point));
                  break;
                case ClipPointType.NotSet:
                // A visible point only ends a pending run, adding itself as its last point; with
                // an empty buffer it draws nothing.
                case ClipPointType.IsVisible:
                  if (points.Count > 0)
                  {
                    points.Add(ocsToClipTransform.TransformTo2D(point));
                    // Draw points layer. Close the polyline only when complete.
                    drawer.DrawLines(points, m_polyline.InsideTestResult == InsideTestResult.Inside &&
                      m_polyline.Polyline.Closed);
                    points.Clear();
                  }
                  break;
              }
            }
            if (points.Count > 0)
            {
              // Draw points layer. Close the polyline only when complete.
              drawer.DrawLines(points, m_polyline.InsideTestResult == InsideTestResult.Inside &&
                m_polyline.Polyline.Closed);
              points.Clear();
            }
            // Cleared before the buffer is stored back, so the next user of the context buffer
            // starts empty.
            points.Clear();
            drawContext.StorePointBuffer2D(1);
          }
          else
          {
            // Complex line type, draw complex line type.
            if (drawContext.AllowsParallelProcessing)
            {
              // Both renderers take the same polyline and range lengths; only the parallel variant
              // is used when the context allows it.
              drawContext.LineTypeRenderer.Render2DComplexPolylineLinesParallel(drawContext,
                drawer, m_polyline, m_lineTypeShapeRangeLengths, drawContext.LineType);
            }
            else
            {
              drawContext.LineTypeRenderer.Render2DComplexPolylineLinesSync(drawContext, drawer,
                m_polyline, m_lineTypeShapeRangeLengths, drawContext.LineType, false);
            }
          }
          // Debug outline, drawn only when the bounds test above let the polyline through.
          if (drawContext.ShowDrawableBounds)
          {
            DrawBounds(drawContext, drawer);
          }
        }
      }
    }

    /// <inheritdoc />
    public override void GetWorldBounds(DrawableDrawContext drawContext, Bounds3D bounds,
      bool includeInvisibleDrawables)
    {
      // Use non-clipped points for bounds. Since these are parallel or in the
      // same plane. The original bounds might not be caught otherwise.
      m_polyline.IterateNonClippedVertices(delegate (Point3D point)
        {
          // Only unclipped vertices count, each mapped through the context transform.
          bounds.Update(drawContext.Transform.Transform(point));
        });

      // Shape points are added as the renderer yields them, without the transform used for the
      // vertices above.
      if (!drawContext.LineType.IsContinuous && drawContext.LineType.HasShapes)
      {
        // Account for line type shapes. Use world coordinates with no transform.
        drawContext.LineTypeRenderer.Iterate2DComplexPolylineRenderedPoints(drawContext, bounds.Update,
          m_polyline, m_lineTypeShapeRangeLengths, drawContext.LineType, false);
      }
    }

    /// <inheritdoc />
    public override InsideTestResult Clip(DrawableDrawContext context, IClipper3D clipper,
      out IDrawable clippedDrawable)
    {
      // No clipper means no clipping: the same instance is reported fully inside.
      if (clipper == null)
      {
        clippedDrawable = this;
        return InsideTestResult.Inside;
      }

      ClippedPolyline3D clippedPolyline3D;
      InsideTestResult result = clipper.Clip(m_polyline, out clippedPolyline3D);
      switch (result)
      {
        case InsideTestResult.Inside:
          clippedDrawable = this;
          break;
        case InsideTestResult.Outside:
          clippedDrawable = EmptyDrawable.Instance;
          break;
        default:
          // The partial drawable shares this instance's range lengths list and gets no precomputed
          // bounds.
          clippedDrawable = new ClippedPolylineDrawable(clippedPolyline3D,
            m_lineTypeShapeRangeLengths);
          break;
      }

      // Range lengths are rebuilt only for a non-continuous line type with shapes and only when
      // this polyline has dividers.
      if (!context.LineType.IsContinuous && context.LineType.HasShapes &&
        m_lineTypeShapeRangeLengths != null)
      {
        // Shapes need to be included, which could include parts of the polyline
        // which are not in the clipped box. This also applies even if the polyline
        // itself were to be fully inside, since it may have been translated.
        List<Shape3D> innerShapes = new List<Shape3D>();
        List<int> newLineTypeShapeDividers = new List<int>();
        // Both flags start true and are cleared by the shape callbacks. A shapeStatus of -1 means
        // no shape has been handled yet.
        bool fullyInside = true;
        bool fullyOutside = true;
        int runLength = 0;
        int shapeStatus = -1;
        // Perspective views use the line-shape iterator; otherwise the parallel iterator is used.
        // Both feed the same captured locals.
        if (context.Viewport != null && context.Viewport.PerspectiveMode)
        {
          context.LineTypeRenderer.Iterate2DComplexPolylineLineShapes(context,
            m_polyline, m_lineTypeShapeRangeLengths, context.LineType, context.LineTypeScaler, delegate(Shape3D shape3D, int shapeStatus1)
            {
              ClippedPolylineDrawable.ClipLineTypeShape(clipper, shape3D, shapeStatus1, innerShapes,
                newLineTypeShapeDividers, ref fullyInside, ref fullyOutside,
                ref runLength, ref shapeStatus);
            });
        }
        else
        {
          context.LineTypeRenderer.Iterate2DLineShapesParallel(context,
            m_polyline, m_lineTypeShapeRangeLengths, context.LineType, context.LineTypeScaler, delegate(Shape3D shape3D, int shapeStatus1)
            {
              ClippedPolylineDrawable.ClipLineTypeShape(clipper, shape3D, shapeStatus1, innerShapes,
                newLineTypeShapeDividers, ref fullyInside, ref fullyOutside,
                ref runLength, ref shapeStatus);
            });
        }
        // Deal with not added break or stroke.
        if (runLength != 0)
        {
          // The last run is still pending after the final shape and is flushed here.
          newLineTypeShapeDividers.Add(runLength);
        }
        if (shapeStatus < 0)
        {
          // No shape was visited, so the result has no shape dividers at all.
          newLineTypeShapeDividers = null;
        }

        if (fullyInside)
        {
          // The core polylines has been stored already.
          if (result == InsideTestResult.Outside)
          {
            // The core line was clipped away but its shapes remain, so it is rebuilt from the
            // unclipped vertices to carry the new dividers.
            result = InsideTestResult.BothSides;
            // Core lines are partially visible now.
            clippedDrawable = new ClippedPolylineDrawable(
              new ClippedPolyline3D(m_polyline.Polyline, true), newLineTypeShapeDividers);
          }
          else if (result == InsideTestResult.BothSides)
          {
            // Not sure core line still exists, but set dividers on it.
            ((ClippedPolylineDrawable)clippedDrawable).LineTypeShapeRangeLengths =
              newLineTypeShapeDividers;
          }
        }
        else if (fullyOutside)
        {
          // Force either visible or clipped still shape so it still gets
          // rendered.
          if (result == InsideTestResult.Inside)
          {
            // Reported as intersecting so the caller does not treat the drawable as unchanged. A
            // copy of this instance takes the new dividers, so this instance keeps its own.
            clippedDrawable = new ClippedPolylineDrawable(m_polyline, null, Bounds);
            result = InsideTestResult.BothSides;
          }
          // Existing core lines were partially visible so created clipped line
          // type drawable with new dividers.
          if (result == InsideTestResult.BothSides)
          {
            ((ClippedPolylineDrawable)clippedDrawable).LineTypeShapeRangeLengths =
              newLineTypeShapeDividers;
          }
        }
        else
        {
          // Create drawable containing line type shapes and return list drawable,
          // creating a new clipped line drawable if its (polyline part) was fully outside.
          if (result == InsideTestResult.Outside)
          {
            // Core lines need to be recreated.
            clippedDrawable = new ClippedPolylineDrawable(
              new ClippedPolyline3D(m_polyline.Polyline, true), newLineTypeShapeDividers);
            // The caller must see a change, because the returned drawable is new.
            result = InsideTestResult.BothSides;
          }
          if (result == InsideTestResult.Inside)
          {
            // Any shape cut by the clipper makes the result partial even if the core line was
            // inside. A copy of this instance takes the new dividers, so this instance keeps its own.
            clippedDrawable = new ClippedPolylineDrawable(m_polyline, null, Bounds);
            result = InsideTestResult.BothSides;
          }
          // At this point clippedDrawable is a clipped line drawable, but
          // its line type divider information needs to be updated.
          ((ClippedPolylineDrawable)clippedDrawable).LineTypeShapeRangeLengths = newLineTypeShapeDividers;

          // The result is the core polyline followed by one line drawable for each kept, clipped
          // shape.
          DrawableList drawableList = new DrawableList();
          drawableList.Add(clippedDrawable);
          foreach (Shape3D shape3D in innerShapes)
          {
            drawableList.Add(shape3D.CalculateLineDrawable());
          }
          clippedDrawable = drawableList;
        }
      }

      return result;
    }

    /// <summary>
    /// Clip the given line type shape by the given clipper. Add the
    /// clipped pieces to <paramref name="innerShapes"/> and calculate
    /// line type divider lengths for the clipped shape.
    /// </summary>
    /// <param name="clipper">The clipper to clip with.</param>
    /// <param name="shape3D">The shape to clip.</param>
    /// <param name="shapeStatus">
    /// The line type shape status of the shape.
    /// </param>
    /// <param name="innerShapes">
    /// Clipped shapes are added to this.
    /// </param>
    /// <param name="newLineTypeShapeDividers">
    /// List to add new range lengths to.
    /// </param>
    /// <param name="fullyInside">
    /// Whether every shape is fully inside.
    /// </param>
    /// <param name="fullyOutside">
    /// Whether every shape is fully outside.
    /// </param>
    /// <param name="runLength">
    /// The length of the current run count divider range (either visible or
    /// invisible).
    /// </param>
    /// <param name="lastShapeStatus">
    /// The shape status of the previously handled shape, negative if there was none.
    /// Set to <paramref name="shapeStatus"/> afterwards.
    /// </param>
    private static void ClipLineTypeShape(IClipper3D clipper, Shape3D shape3D,
      int shapeStatus, List<Shape3D> innerShapes, List<int> newLineTypeShapeDividers,
      ref bool fullyInside, ref bool fullyOutside, ref int runLength, ref int lastShapeStatus)
    {
      // Only the Filled flag is copied; the polylines are filled with the clipped pieces below.
      Shape3D newShape3D = new Shape3D() { Filled = shape3D.Filled };
      bool keepShape = false;
      if (shape3D.Filled)
      {
        foreach (Polyline3D polyline3D in shape3D.Polylines)
        {
          // In filled shapes, closed outlines are clipped as polygons so the fill stays closed,
          // and open ones as line strips.
          if (polyline3D.Closed)
          {
            ClipLineTypeFilledPolygonShape(clipper, newShape3D, polyline3D, newLineTypeShapeDividers,
              ref keepShape, ref runLength, shapeStatus, ref lastShapeStatus, ref fullyInside, ref fullyOutside);
          }
          else
          {
            ClipLineTypeLineStripShape(clipper, newShape3D, polyline3D, newLineTypeShapeDividers,
              ref keepShape, ref runLength, shapeStatus, ref lastShapeStatus, ref fullyInside, ref fullyOutside);
          }
        }
      }
      else
      {
        foreach (Polyline3D polyline3D in shape3D.Polylines)
        {
          ClipLineTypeLineStripShape(clipper, newShape3D, polyline3D, newLineTypeShapeDividers,
            ref keepShape, ref runLength, shapeStatus, ref lastShapeStatus, ref fullyInside, ref fullyOutside);
        }
      }
      // Kept shapes extend negative runs and dropped shapes extend positive runs of the divider
      // list.
      if (keepShape)
      {
        runLength = FinishLineTypeShape(newLineTypeShapeDividers, runLength, shapeStatus, lastShapeStatus);
      }
      else
      {
        runLength = FinishLineTypeShapeNotKeepShape(newLineTypeShapeDividers, runLength, shapeStatus, lastShapeStatus);
      }
      // A shape marked kept whose pieces all vanished is not added to the inner shapes.
      if (keepShape && newShape3D.Polylines.Count > 0)
      {
        innerShapes.Add(newShape3D);
      }
      // The next shape measures its status gap from this one.
      lastShapeStatus = shapeStatus;
    }

    private static void ClipLineTypeFilledPolygonShape(IClipper3D clipper, Shape3D shape3D,
      Polyline3D polyline3D, List<int> newLineTypeShapeDividers, ref bool keepShape,
      ref int runLength, int shapeStatus, ref int lastShapeStatus, ref bool fullyInside,
      ref bool fullyOutside)
    {
      bool keepPolyline;
      IList<IList<Point3D>> clipped = clipper.ClipPolygon(polyline3D, out keepPolyline);
      // Pieces are added only when the clipper reports the polygon as kept.
      if (keepPolyline)
      {
        foreach (IList<Point3D> list in clipped)
        {
          shape3D.Polylines.Add(new Polyline3D(true, list));
        }
      }

      if (keepPolyline)
      {
        keepShape = true;
        fullyInside = false;
      }

      // Any returned piece means part of the shape survives; a null result is tolerated.
      if (clipped != null && clipped.Count > 0)
      {
        fullyOutside = false;
      }
    }

    private static void ClipLineTypeLineStripShape(IClipper3D clipper, Shape3D shape3D,
      Polyline3D polyline3D, List<int> newLineTypeShapeDividers, ref bool keepShape,
      ref int runLength, int shapeStatus, ref int lastShapeStatus, ref bool fullyInside,
      ref bool fullyOutside)
    {
      ClippedPolyline3D clipped;
      InsideTestResult clipResult = clipper.Clip(new ClippedPolyline3D(polyline3D), out clipped);
      // Only a crossing strip contributes pieces. A strip fully inside adds none and leaves
      // keepShape unchanged.
      if (clipResult == InsideTestResult.BothSides)
      {
        foreach (Polyline3D partialPolyline in clipped.ToPolylines())
        {
          shape3D.Polylines.Add(partialPolyline);
        }
      }

      switch (clipResult)
      {
        case InsideTestResult.Inside:
          fullyOutside = false;
          break;
        case InsideTestResult.BothSides:
          fullyInside = false;
          fullyOutside = false;
          break;
        case InsideTestResult.Outside:
          fullyInside = false;
          break;
      }
      // Outside also marks the shape as kept, but it adds no pieces, so such a shape can end up
      // not stored (see the Polylines.Count test in the caller).
      if (clipResult != InsideTestResult.Inside)
      {
        keepShape = true;
      }
    }

    private static int FinishLineTypeShape(List<int> newLineTypeShapeDividers,
      int runLength, int shapeStatus, int lastShapeStatus)
    {
      // Closes a positive run and starts a negative one, e.g. run 2, last status 4, status 5: adds
      // 2 and returns -1.
      if (runLength > 0)
      {
        newLineTypeShapeDividers.Add(runLength);
        // Inverse currently determined sign to indicate stroke/break change.
        runLength = -(shapeStatus - lastShapeStatus);
      }
      else
      {
        // Extends a negative run by the status step, e.g. -1 with last status 5 and status 7 gives
        // -3.
        runLength -= shapeStatus - lastShapeStatus;
      }

      return runLength;
    }

    private static int FinishLineTypeShapeNotKeepShape(List<int> newLineTypeShapeDividers,
      int runLength, int shapeStatus, int lastShapeStatus)
    {
      // A negative run also absorbs the skipped statuses, e.g. -2, last 3, status 6 adds -4 and
      // restarts at 1.
      if (runLength < 0)
      {
        runLength -= shapeStatus - lastShapeStatus - 1;
        newLineTypeShapeDividers.Add(runLength);
        runLength = 1;
      }
      else
      {
        if (shapeStatus == lastShapeStatus + 1)
        {
          // Directly following shape, extend the current run.
          runLength++;
        }
        else
        {
          // A gap in statuses is stored as a negative length, e.g. run 3, last 2, status 5 adds 3,
          // then -2, and restarts at 1.
          newLineTypeShapeDividers.Add(runLength);
          newLineTypeShapeDividers.Add(-(shapeStatus - lastShapeStatus - 1));
          runLength = 1;
        }
      }

      return runLength;
    }

    /// <inheritdoc />
    public override IDrawable GetTransformed(Matrix4D transform)
    {
      // The vertex list is copied before transforming so this instance is unchanged. Point types
      // and range lengths stay shared.
      ClippedPolylineDrawable transformDrawable = new ClippedPolylineDrawable() {
        // Transform original clipped polyline.
        m_polyline = new ClippedPolyline3D(new Polyline3D(m_polyline.Polyline), m_polyline.PointTypes,
          m_polyline.InsideTestResult)
      };
      transformDrawable.m_polyline.Polyline.Transform(transform);
      transformDrawable.m_lineTypeShapeRangeLengths = m_lineTypeShapeRangeLengths;
      return transformDrawable;
    }

    /// <inheritdoc />
    public override IDrawable CloneIfNeeded()
    {
      // The clone shares the polyline and range lengths with this instance and does not copy
      // Bounds.
      return new ClippedPolylineDrawable()
      {
        m_polyline = this.m_polyline,
        m_lineTypeShapeRangeLengths = this.m_lineTypeShapeRangeLengths
      };
    }
  }
}
