using System.Collections.Generic;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Collections.Generic;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Drawing.Wireframe
{
  /// <summary>
  /// Base class for <see cref="IDrawable"/> implementations.
  /// </summary>
  public abstract class Drawable : IDrawable
  {
    /// <inheritdoc />
    public IBounds3D Bounds
    {
      get { return m_bounds; }
      set { m_bounds = value; }
    }

    /// <summary>
    /// The world-aligned bounds of the drawable.
    /// </summary>
    private IBounds3D m_bounds;

    /// <inheritdoc />
    public abstract void CalculateBounds(DrawableDrawContext drawContext);

    /// <inheritdoc />
    public void CollectBoundsCorners(DrawableDrawContext drawContext, Matrix4D transform,
      IList<Point3D> resultCorners)
    {
      // Without bounds no corners are added.
      if (m_bounds != null)
      {
        m_bounds.CollectCorners(transform, resultCorners);
      }
    }

    /// <inheritdoc />
    public abstract void Draw(DrawableDrawContext drawContext, IDrawer2D drawer,
      bool skipClipTest);

    /// <inheritdoc />
    public abstract void GetWorldBounds(DrawableDrawContext drawContext, Bounds3D bounds,
      bool includeInvisibleDrawables);

    /// <summary>
    /// Draw bounds of this drawable. Useful for debugging.
    /// </summary>
    /// <param name="drawContext">
    /// Draw context which has information about the transformation and more.
    /// </param>
    /// <param name="drawer">
    /// Implementation for drawing lines in 2D.
    /// </param>
    protected void DrawBounds(DrawableDrawContext drawContext, IDrawer2D drawer)
    {
      DrawBounds(drawContext, drawer, m_bounds);
    }

    /// <summary>
    /// Draws bounds given.
    /// </summary>
    /// <param name="drawContext">
    /// Draw context which has information about the transformation and more.
    /// </param>
    /// <param name="drawer">
    /// Implementation for drawing lines in 2D.
    /// </param>
    /// <param name="bounds">
    /// The bounds to draw.
    /// </param>
    internal static void DrawBounds(DrawableDrawContext drawContext, IDrawer2D drawer,
      IBounds3D bounds)
    {
      // Projected box corners come unordered, so their convex hull is drawn as the closed outline.
      IList<Point3D> corners = bounds.GetCorners();
      Point2D[] corners2D = new Point2D[corners.Count];
      Matrix4D transform = drawContext.Transform;
      for (int i = 0; i < corners2D.Length; i++)
      {
        corners2D[i] = transform.TransformTo2D(corners[i]);
      }
      Polygon2D hullCorners = ConvexHull2D.FromUnorderedPoints(corners2D);
      drawer.DrawLines(hullCorners, true);
    }

    /// <summary>
    /// Calculates the scale applying to the bounds based on the line 
    /// type of the bounded drawable. The bounds are expanded with this
    /// amount if needed, i.e. if it has any shape elements bigger than
    /// the line strokes of the line type.
    /// </summary>
    /// <param name="drawContext">
    /// The context drawing this drawable.
    /// </param>
    /// <param name="bounds">
    /// The world-aligned bounds to adjust.
    /// </param>
    /// <returns>
    /// The (possibly expanded) bounds if the line type has shapes, otherwise
    /// <see langword="null"/>.
    /// </returns>
    internal static IBounds3D GetLineTypeBoundsExpansion(DrawableDrawContext drawContext,
      IBounds3D bounds)
    {
      // Returns null for shapeless line types so callers keep their own bounds.
      if (drawContext.LineType.HasShapes)
      {
        double expansionHeight = 0;

        // Use scaling of line type shapes.
        double totalLineTypeScale =
          drawContext.TotalLineTypeScale * drawContext.CurrentEntity.LineTypeScale;
        // Applied to identity, this yields only the WCS-to-OCS correction, which is then combined
        // with each shape's insertion transform.
        Matrix3D wcsToOcsTransformation = drawContext.LineTypeScaler.ApplyWcsToOcsCorrection(
          Matrix3D.Identity);
        foreach (DxfLineType.Element element in drawContext.LineType.Elements)
        {
          if (element.ExtendedShape != null)
          {
            Matrix3D transformation = wcsToOcsTransformation *
                element.GetShapeInsertionTransformation(totalLineTypeScale);
            // Apply to bounds of extended shape.
            Bounds2D extendedShapeBounds = new Bounds2D();
            element.ExtendedShape.AddToBounds(extendedShapeBounds);
            Point2D[] extendedShapeCorners = extendedShapeBounds.Corners;
            // Work out the expanded height and dilate with that.
            for (int i = 0; i < extendedShapeCorners.Length; i++)
            {
              // Only the largest positive Y counts. For example, transformed corners at Y -0.2 and
              // 0.5 expand by 0.5, and shapes lying wholly below zero add nothing.
              double newYValue = transformation.Transform(extendedShapeCorners[i]).Y;
              if (newYValue > expansionHeight)
              {
                expansionHeight = newYValue;
              }
            }
          }
        }
        if (expansionHeight != 0)
        {
          // With a zero expansion the input bounds are returned unchanged rather than null, so
          // callers still replace theirs.
          bounds = bounds.GetExpandedBounds(expansionHeight);
        }
        return bounds;
      }
      else
      {
        return null;
      }
    }

    /// <inheritdoc />
    public abstract InsideTestResult Clip(DrawableDrawContext context, IClipper3D clipper,
      out IDrawable clippedDrawable);

    /// <inheritdoc />
    public abstract IDrawable GetTransformed(Matrix4D transform);

    /// <inheritdoc />
    public virtual void CloneBlocks()
    {
    }

    /// <inheritdoc />
    public abstract IDrawable CloneIfNeeded();
  }
}
