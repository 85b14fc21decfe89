using System.Collections.Generic;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Drawing;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Drawing.Wireframe
{
  /// <summary>
  /// A drawable of a raster image.
  /// </summary>
  public class ImageDrawable : Drawable
  {
    /// <summary>
    /// Default constructor to be used by serializers.
    /// </summary>
    public ImageDrawable()
    {
    }

    /// <summary>
    /// Creates a new instance with the given image, clip polygon and world to
    /// OCS transformation.
    /// </summary>
    /// <param name="image">The image to draw.</param>
    /// <param name="clipPolygon">
    /// The clip polygon, in image pixel coordinates.
    /// </param>
    /// <param name="transform">
    /// The transformation to transform image pixel coordinate to world coordinates.
    /// </param>
    public ImageDrawable(DxfRasterImage image, Polygon2D clipPolygon,
      Matrix4D transform)
    {
      m_image = image;
      // A single clip polygon becomes a one-element clip region.
      m_clipRegion = new Polygon2D[] { clipPolygon };
      m_transform = transform;
      // Conservatively just draw the clip outline of the clip polygon.
      Polyline3D framePolyline = new Polyline3D(true);
      // The frame is the clip outline mapped to world space, closed, not the full bitmap
      // rectangle.
      foreach (Point2D point in clipPolygon)
      {
        framePolyline.Add(transform.TransformTo3D(point));
      }
      m_borderDrawable = new PolylineDrawable(framePolyline);
    }

    /// <summary>
    /// Creates a new instance with the given image, clip polygon and world to
    /// OCS transformation.
    /// </summary>
    /// <param name="image">The image to draw.</param>
    /// <param name="clipRegion">
    /// The clip region. This may be <see langword="null"/>,
    /// which would be the entire bitmap.
    /// </param>
    /// <param name="transform">
    /// The transformation to transform image pixel coordinate to world coordinates.
    /// </param>
    /// <param name="borderDrawable">
    /// The drawable of the image frame, drawn in addition to the image if image
    /// frame drawing is enabled in the drawing configuration.
    /// </param>
    public ImageDrawable(DxfRasterImage image, IList<Polygon2D> clipRegion,
      Matrix4D transform, IDrawable borderDrawable)
    {
      m_image = image;
      m_clipRegion = clipRegion;
      m_transform = transform;
      m_borderDrawable = borderDrawable;
    }

    /// <summary>
    /// The image to draw.
    /// </summary>
    public DxfRasterImage Image
    {
      get { return m_image; }
      set { m_image = value; }
    }

    /// <summary>
    /// The image to draw.
    /// </summary>
    private DxfRasterImage m_image;

    /// <summary>
    /// The clip boundaries of the image, in image pixel units.
    /// </summary>
    public IList<Polygon2D> ClipRegion
    {
      get { return m_clipRegion; }
      set { m_clipRegion = value; }
    }

    /// <summary>
    /// The clip boundaries of the image, in image pixel units.
    /// </summary>
    private IList<Polygon2D> m_clipRegion;

    /// <summary>
    /// The (WCS) transformation to transform image pixel coordinates to the
    /// world coordinate system for drawing. This assumes that the image has
    /// no clipping, this clipping is handled in <see cref="ClipRegion"/>. This
    /// also does not use pixel size.
    /// </summary>
    public Matrix4D Transform
    {
      get { return m_transform; }
      set { m_transform = value; }
    }

    /// <summary>
    /// The (WCS) transformation to transform image pixel coordinates to the
    /// world coordinate system for drawing. This assumes that the image has
    /// no clipping, this clipping is handled in <see cref="ClipRegion"/>. This
    /// also does not use pixel size.
    /// </summary>
    private Matrix4D m_transform;

    /// <summary>
    /// The drawable of the image frame.
    /// </summary>
    private IDrawable m_borderDrawable;

    /// <inheritdoc />
    public override void CalculateBounds(DrawableDrawContext drawContext)
    {
      if (Bounds == null)
      {
        Size2D size = m_image.EffectiveSize;
        // Pixel centres sit on integer coordinates, so the box starts at the corner -0.5,-0.5. A
        // size of 100 spans -0.5 to 99.5.
        Bounds = new OrientedBox3D(
          m_transform.Transform(new Point3D(-0.5, -0.5, 0)),
          m_transform.Transform(Vector3D.XAxis * size.X),
          m_transform.Transform(Vector3D.YAxis * size.Y),
          Vector3D.Zero);
        // The frame bounds are computed together with the image bounds, so only while the image
        // bounds are still unset.
        m_borderDrawable.CalculateBounds(drawContext);
      }
    }

    /// <inheritdoc />
    public override InsideTestResult Clip(DrawableDrawContext context, IClipper3D clipper,
      out IDrawable clippedDrawable)
    {
      if (clipper == null)
      {
        clippedDrawable = this;
        return InsideTestResult.Inside;
      }

      // The clipper sees pixel coordinates mapped first by the image transform, then by the
      // context transform.
      Matrix4D transformation = context.Transform * m_transform;
      InsideTestResult clipResult = InsideTestResult.Inside;
      bool fullyInside = true;
      List<Polygon2D> newClipRegion = new List<Polygon2D>(m_clipRegion == null ? 1 : m_clipRegion.Count);
      IList<Polygon2D> clipRegion = m_clipRegion;
      // A null region means the whole bitmap. A zero size falls back to the bitmap size, e.g. 640
      // wide gives -0.5 to 639.5.
      if (clipRegion == null)
      {
        clipRegion = new List<Polygon2D>();
        Size2D pixelSize = m_image.Size;
        if (pixelSize.X == 0)
        {
          pixelSize.X = m_image.ImageDef.Bitmap.Width;
        }
        if (pixelSize.Y == 0)
        {
          pixelSize.Y = m_image.ImageDef.Bitmap.Height;
        }
        double minX = -0.5;
        double minY = -0.5;
        double maxX = pixelSize.X - 0.5;
        double maxY = pixelSize.Y - 0.5;
        clipRegion.Add(new Polygon2D(new Point2D[] {
          new Point2D(minX, minY),
          new Point2D(maxX, minY),
          new Point2D(maxX, maxY),
          new Point2D(minX, maxY) }));
      }
      foreach (Polygon2D polygon2D in clipRegion)
      {
        bool keepPolygon;
        Bounds2D rawClipPolygonBounds = new Bounds2D();
        rawClipPolygonBounds.Update(polygon2D);
        IList<IList<Point2D>> clippedList = clipper.ClipPolygon(polygon2D,
          rawClipPolygonBounds, transformation, out keepPolygon);
        // A kept polygon was cut by the clipper, so the image is no longer fully inside.
        if (keepPolygon)
        {
          fullyInside = false;
        }
        if (clippedList.Count > 0)
        {
          foreach (IList<Point2D> bitmapClipPolygon in clippedList)
          {
            newClipRegion.Add(new Polygon2D(bitmapClipPolygon));
          }
        }
      }
      // If no polygon was reported kept, this instance is returned unchanged as inside.
      if (fullyInside)
      {
        clippedDrawable = this;
        return InsideTestResult.Inside;
      }
      else if (newClipRegion.Count == 0)
      {
        // Every polygon clipped away leaves nothing to draw.
        clippedDrawable = EmptyDrawable.Instance;
        clipResult = InsideTestResult.Outside;
      }
      else
      {
        IDrawable clippedBorderDrawable;
        // The frame is clipped by the same clipper; only its clipped drawable is used, not its
        // result.
        m_borderDrawable.Clip(context, clipper, out clippedBorderDrawable);
        clippedDrawable = new ImageDrawable(m_image, newClipRegion, m_transform,
          clippedBorderDrawable);
        clipResult = InsideTestResult.BothSides;
      }
      return clipResult;
    }

    /// <inheritdoc />
    public override void Draw(DrawableDrawContext drawContext, IDrawer2D drawer,
      bool skipClipTest)
    {
      Matrix4D worldToClip = drawContext.OcsToClipTransform;
      if (skipClipTest || drawContext.ClipSquare == null ||
          drawContext.ClipSquare.ClipTest(worldToClip, Bounds) != InsideTestResult.Outside)
      {
        // The clip region stays in pixel space; the drawer receives the full pixel-to-output
        // transform.
        drawer.DrawImage(m_image, m_clipRegion, drawContext.Transform * m_transform);
        if (drawContext.Config.DrawImageFrame)
        {
          // The clip test is skipped because the image bounds have already passed it.
          m_borderDrawable.Draw(drawContext, drawer, true);
        }
      }
    }

    /// <inheritdoc />
    public override IDrawable GetTransformed(Matrix4D transform)
    {
      // The new transform is applied after the existing one, and the frame is transformed to
      // match.
      return new ImageDrawable(m_image, m_clipRegion, transform * m_transform,
        m_borderDrawable.GetTransformed(transform));
    }

    /// <inheritdoc />
    public override IDrawable CloneIfNeeded()
    {
      // Returns this same instance, so it is shared rather than copied.
      return this;
    }

    /// <inheritdoc />
    public override void GetWorldBounds(DrawableDrawContext drawContext, Bounds3D bounds,
      bool includeInvisibleDrawables)
    {
      // Just use the image boundaries for bounds, transformed to world coordinates.
      Matrix4D transformation = drawContext.Transform * m_transform;
      // Uses the image boundary vertices, not the clip region, so clipped images still report
      // their full extent.
      foreach (Point2D imagePoint in m_image.BoundaryVertices)
      {
        bounds.Update(transformation.TransformTo3D(imagePoint));
      }
    }
  }
}
