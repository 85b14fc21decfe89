using System;
using System.Collections.Generic;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Drawing;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Drawing.Wireframe
{
  /// <summary>
  /// Simple line drawable for lines, with possible line type.
  /// </summary>
  public class LineDrawable : IDrawable
  {
    /// <summary>
    /// Default constructor to be used by serializers.
    /// </summary>
    public LineDrawable()
    {
    }

    /// <summary>
    /// Creates a new instance with the given start and end point.
    /// </summary>
    /// <param name="start">The start point.</param>
    /// <param name="end">The end point.</param>
    public LineDrawable(Point3D start, Point3D end)
    {
      m_start = start;
      m_end = end;
    }

    /// <summary>
    /// Creates a new instance from the given segment.
    /// </summary>
    /// <param name="segment">The segment to draw.</param>
    public LineDrawable(Segment3D segment)
    {
      m_start = segment.Start;
      m_end = segment.End;
    }

    /// <summary>
    /// The start point of the line.
    /// </summary>
    public Point3D Start
    {
      get { return m_start; }
      set { m_start = value; }
    }

    /// <summary>
    /// The end point of the line.
    /// </summary>
    public Point3D End
    {
      get { return m_end; }
      set { m_end = value; }
    }

    private Point3D m_start;
    private Point3D m_end;

    /// <summary>
    /// The bounds expanded for line type shapes, or <see langword="null"/>.
    /// </summary>
    private IBounds3D m_bounds;

    /// <inheritdoc />
    public void CalculateBounds(DrawableDrawContext drawContext)
    {
      // The raw segment only seeds the shape expansion. m_bounds is set only for line types with
      // shapes; otherwise any earlier value is kept.
      IBounds3D rawBounds = new Segment3D(m_start, m_end);
      IBounds3D expandedBounds = Drawable.GetLineTypeBoundsExpansion(drawContext, rawBounds);
      if (expandedBounds != null)
      {
        m_bounds = expandedBounds;
      }
    }

    /// <inheritdoc />
    public void Draw(DrawableDrawContext drawContext, IDrawer2D drawer, bool skipClipTest)
    {
      Matrix4D worldToClip = drawContext.OcsToClipTransform;
      // Without shape bounds, the clip test uses just the two projected endpoints.
      if (skipClipTest || drawContext.ClipSquare == null ||
          (m_bounds == null ? drawContext.ClipSquare.ClipTest(worldToClip.TransformTo2D(m_start),
           worldToClip.TransformTo2D(m_end)) : drawContext.ClipSquare.ClipTest(worldToClip, m_bounds)) !=
            InsideTestResult.Outside)
      {
        // Draw line.
        Matrix4D ocsToClipTransform = drawContext.Transform;
        // Line types with fewer than two elements are drawn as continuous.
        if (drawContext.LineType.Elements.Count < 2)
        {
          // Continuous line, simply draw it.
          drawer.DrawLine(ocsToClipTransform.TransformTo2D(m_start),
            ocsToClipTransform.TransformTo2D(m_end));
        }
        else
        {
          // Complex line type, draw complex line type.
          drawContext.WorldlinePoints[0] = m_start;
          // The two-point buffer belongs to the context and is overwritten on every draw.
          drawContext.WorldlinePoints[1] = m_end;
          if (drawContext.AllowsParallelProcessing)
          {
            drawContext.LineTypeRenderer.Render2DComplexLinesParallel(drawContext, drawer,
              drawContext.WorldlinePoints, false, drawContext.LineType);
          }
          else
          {
            drawContext.LineTypeRenderer.Render2DComplexLines(drawContext, drawer,
              drawContext.WorldlinePoints, false, drawContext.LineType, false);
          }
        }
        // Only shape-expanded bounds are outlined; a plain line has none to show.
        if (drawContext.ShowDrawableBounds && m_bounds != null)
        {
          Drawable.DrawBounds(drawContext, drawer, m_bounds);
        }
      }
    }

    /// <inheritdoc />
    public void GetWorldBounds(DrawableDrawContext drawContext, Bounds3D bounds,
      bool includeInvisibleDrawables)
    {
      Matrix4D ocsToWorld = drawContext.Transform;
      bounds.Update(ocsToWorld.Transform(m_start));
      bounds.Update(ocsToWorld.Transform(m_end));

      // Shape points are added as rendered, without the endpoint transform.
      if (!drawContext.LineType.IsContinuous && drawContext.LineType.HasShapes)
      {
        // Account for line type shapes. Use world coordinates with no transform.
        drawContext.LineTypeRenderer.Iterate2DComplexRenderedPoints(drawContext, bounds.Update,
          new Point3D[] { m_start, m_end }, false, drawContext.LineType, false);
      }
    }

    /// <inheritdoc />
    public void CollectBoundsCorners(DrawableDrawContext drawContext, Matrix4D transform,
      IList<Point3D> resultCorners)
    {
      // Only the endpoints are collected; shape expansion is not included here.
      resultCorners.Add(transform.Transform(m_start));
      resultCorners.Add(transform.Transform(m_end));
    }

    /// <inheritdoc />
    public InsideTestResult Clip(DrawableDrawContext context, IClipper3D clipper,
      out IDrawable clippedDrawable)
    {
      if (clipper == null)
      {
        clippedDrawable = this;
        return InsideTestResult.Inside;
      }

      InsideTestResult result;
      // Shaped line types reuse polyline clipping. AllLineTypeShapes is a single range of
      // int.MaxValue covering every shape.
      if (!context.LineType.IsContinuous && context.LineType.HasShapes)
      {
        // Reuse clipping of clipped polyline drawable.
        ClippedPolylineDrawable polyline = new ClippedPolylineDrawable(
          new ClippedPolyline3D(new Polyline3D(new Point3D[] { m_start, m_end })),
          ClippedPolylineDrawable.AllLineTypeShapes);
        result = polyline.Clip(context, clipper, out clippedDrawable);
        switch (result)
        {
          // An inside line returns itself rather than the temporary polyline; an intersecting
          // result keeps the polyline drawable or list.
          case InsideTestResult.Inside:
            clippedDrawable = this;
            break;
          case InsideTestResult.Outside:
            clippedDrawable = EmptyDrawable.Instance;
            break;
        }
      }
      else
      {
        // Continuous line, a much simpler, faster implementation.
        ClippedPolyline3D polyline3D = new ClippedPolyline3D(
          new Polyline3D(new Point3D[] { m_start, m_end }));
        // The clipped polyline replaces the input variable through the out parameter.
        result = clipper.Clip(polyline3D, out polyline3D);
        switch (result)
        {
          case InsideTestResult.Inside:
            clippedDrawable = this;
            break;
          case InsideTestResult.Outside:
            clippedDrawable = EmptyDrawable.Instance;
            break;
          default:
            // The bounds are passed in because CalculateBounds collects no points for a clipped
            // polyline.
            Bounds3D bounds = new Bounds3D();
            polyline3D.IterateNonClippedVertices(bounds.Update);
            clippedDrawable = new ClippedPolylineDrawable(polyline3D,
              ClippedPolylineDrawable.AllLineTypeShapes, bounds);
            break;
        }
      }
      return result;
    }

    /// <inheritdoc />
    public IDrawable GetTransformed(Matrix4D transform)
    {
      // The new line has no shape bounds until CalculateBounds runs again.
      return new LineDrawable(transform.Transform(m_start), transform.Transform(m_end));
    }

    /// <inheritdoc />
    public void CloneBlocks()
    {
    }

    /// <inheritdoc />
    public IDrawable CloneIfNeeded()
    {
      // The copy does not carry m_bounds over.
      return new LineDrawable(m_start, m_end);
    }
  }
}
