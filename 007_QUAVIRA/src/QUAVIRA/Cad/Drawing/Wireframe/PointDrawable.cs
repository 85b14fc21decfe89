using System.Collections.Generic;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Drawing.Wireframe;

/// <summary>
/// Represents a 'point' represented as a single dot.
/// </summary>
public class PointDrawable : IDrawable
{
    /// <summary>
    /// Construct a new empty PointDrawable.
    /// </summary>
    public PointDrawable()
    {}

    /// <summary>
    /// Construct a new PointDrawable with the specified position.
    /// </summary>
    public PointDrawable(
        QUAVIRA.Math.Point3D position)
    {
        // Bounds are never stored. CalculateBounds does nothing, and Draw tests the position
        // itself.
        this.position = position;
    }

    /// <summary>
    /// The location of the point.
    /// </summary>
    public Math.Point3D Position
    {
        get { return position; }
        set { position = value; }
    }

    /// <summary>
    /// Calculates the bounds in the OCS.
    /// </summary>
    /// <param name="drawContext">Drawing context, containing needed transformations and such.</param>
    public void CalculateBounds(DrawableDrawContext drawContext)
    {
    }

    /// <summary>
    /// Draws itself.
    /// </summary>
    /// <param name="drawContext">The draw context.</param>
    /// <param name="drawer">The client's drawer.</param>
    /// <param name="skipClipTest">Can be set to true by the client when it has pre-clipped the Drawable and knows that the clip region will completely fit within it and thus doesn't need to be retested.</param>
    public void Draw(DrawableDrawContext drawContext, IDrawer2D drawer, bool skipClipTest)
    {
        QUAVIRA.Math.Matrix4D wht = drawContext.OcsToClipTransform;
        // A point is culled by testing its single clip-space position, not a bounding box.
        if (skipClipTest || drawContext.ClipSquare == null ||
            drawContext.ClipSquare.ClipTest(wht.TransformTo2D(position))
            != InsideTestResult.Outside)
        {
            // Two transforms are involved: OcsToClipTransform for the cull test, and Transform for
            // the coordinates handed to the drawer.
            QUAVIRA.Math.Matrix4D whtd = drawContext.Transform;
            drawer.DrawDot(whtd.TransformTo2D(position));
        }
    }

    public void GetWorldBounds(
        DrawableDrawContext drawContext,
        QUAVIRA.Math.Bounds3D bounds,
        bool includeInvisibleDrawables)
    {
        QUAVIRA.Math.Matrix4D wht = drawContext.Transform;
        bounds.Update(wht.Transform(position));
    }

    public void CollectBoundsCorners(
        DrawableDrawContext drawContext,
        Matrix4D transform,
        IList<QUAVIRA.Math.Point3D> resultCorners)
    {
        resultCorners.Add(transform.Transform(position));
    }

    public InsideTestResult Clip(
        DrawableDrawContext context,
        IClipper3D clipper,
        out IDrawable clippedDrawable)
    {
        // If there is no clipper, obviously don't clip.
        if (clipper == null)
        {
            clippedDrawable = this;
            return InsideTestResult.Inside;
        }

        // The clipper sees the point in object coordinates, as the polygons and polylines are
        // clipped. The result is only Inside or Outside, never SomethingOutside.
        InsideTestResult result;
        if (clipper.IsInside(position))
        {
            clippedDrawable = this;
            result = InsideTestResult.Inside;
        }
        else
        {
            clippedDrawable = OutsideDrawable.Singleton;
            result = InsideTestResult.Outside;
        }
        return result;
    }

    public IDrawable GetTransformed(QUAVIRA.Math.Matrix4D transform)
    {
        // A new instance is made, so this point keeps its position.
        return new PointDrawable(transform.Transform(position));
    }

    public void CloneBlocks()
    { }

    public IDrawable CloneIfNeeded()
    {
        // Shares this instance. Any later change through Position is seen by every holder.
        return this;
    }

    // The position of the point.
    private Math.Point3D position;
}
