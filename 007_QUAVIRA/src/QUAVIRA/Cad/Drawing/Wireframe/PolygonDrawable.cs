using System.Collections.Generic;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Drawing.Wireframe;

/// <summary>
/// Represents a solidly filled polygon.
/// </summary>
public class PolygonDrawable : Drawable, IDrawable2D
{
    /// <summary>
    /// Constructs a new empty PolygonDrawable.
    /// </summary>
    public PolygonDrawable()
    { }

    /// <summary>
    /// Constructs a new PolygonDrawable.
    /// </summary>
    /// <param name="polygon">The vertices of the polygon.</param>
    public PolygonDrawable(
        IList<Point3D> polygon)
    {
        this.polygon = polygon;
    }

    /// <summary>
    /// Constructs a new PolygonDrawable.
    /// </summary>
    /// <param name="polygon">The vertices of the polygon.</param>
    /// <param name="bounds">Bounds of the polygon.</param>
    public PolygonDrawable(
        IList<Point3D> polygon,
        IBounds3D bounds)
    {
        this.polygon = polygon;
        Bounds = bounds;
    }

    /// <summary>
    /// The vertices of the polygon.
    /// </summary>
    public IList<Point3D> Polygon
    {
        get { return polygon; }
        set { polygon = value; }
    }

    /// <summary>
    /// Calculates the bounds in the OCS.
    /// </summary>
    /// <param name="drawContext">Drawing context, containing needed transformations and such.</param>
    public override void CalculateBounds(DrawableDrawContext drawContext)
    {
        if (Bounds == null)
        {
            // Only when no bounds came from the constructor or an earlier call. Example: a square
            // with vertices (0,0,0) and (1,1,0) gives a box fitted to those vertices.
            Bounds = OrientedBox3D.FromPoints(polygon);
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
        QUAVIRA.Math.Matrix4D wht = drawContext.OcsToClipTransform;
        // Culling relies on the cached Bounds, so CalculateBounds or the bounds constructor must
        // have set them.
        if (skipClipTest || drawContext.ClipSquare == null ||
            drawContext.ClipSquare.ClipTest(wht, Bounds)
            != InsideTestResult.Outside)
        {
            QUAVIRA.Math.Matrix4D whtd = drawContext.Transform;
            // Every vertex goes to FillLines as one filled shape in drawer coordinates.
            IList<Point2D> points = drawContext.GetTemporaryPointList2D();
            for (int i = 0, count = polygon.Count; i < count; i++)
            {
                points.Add(whtd.TransformTo2D(polygon[i]));
            }
            drawer.FillLines(points);
            if (drawContext.ShowDrawableBounds)
            {
                DrawBounds(drawContext, drawer);
            }
        }
    }

    public override void GetWorldBounds(
        DrawableDrawContext drawContext,
        QUAVIRA.Math.Bounds3D bounds,
        bool includeInvisibleDrawables)
    {
        QUAVIRA.Math.Matrix4D wht = drawContext.Transform;
        // Hmm, the following could be 2x faster by not updating the minimum
        // bounds.
        for (int i = 0, count = polygon.Count; i < count; i++)
        {
            bounds.Update(wht.Transform(polygon[i]));
        }
    }

    public override InsideTestResult Clip(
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

        bool clipped;
        IList<IList<QUAVIRA.Math.Point3D>> polygons = clipper.ClipPolygon(polygon, out clipped);
        InsideTestResult result;
        if (clipped)
        {
            // Clipped with no pieces left means the polygon lay entirely outside.
            if (polygons.Count == 0)
            {
                clippedDrawable = OutsideDrawable.Singleton;
                result = InsideTestResult.Outside;
            }
            else
            {
                DrawableList list = new DrawableList();
                clippedDrawable = list;
                foreach (IList<QUAVIRA.Math.Point3D> polygon in polygons)
                {
                    // Each piece gets its own axis-aligned bounds, so its CalculateBounds never
                    // has to recompute them.
                    Bounds3D bounds = new Bounds3D();
                    bounds.Update(polygon);
                    list.Add(new PolygonDrawable(polygon, bounds));
                }
                result = InsideTestResult.SomethingOutside;
            }
        }
        else
        {
            clippedDrawable = this;
            result = InsideTestResult.Inside;
        }
        return result;
    }

    public override IDrawable GetTransformed(QUAVIRA.Math.Matrix4D transform)
    {
        // The vertices are copied into a new Polygon3D before being transformed in place, so the
        // source list is untouched.
        PolygonDrawable clone = new PolygonDrawable(new QUAVIRA.Math.Geometry.Polygon3D(polygon));
        for (int i = 0; i < clone.polygon.Count; i++)
        {
            clone.polygon[i] = transform.Transform(clone.polygon[i]);
        }
        return clone;
    }

    public override IDrawable CloneIfNeeded()
    {
        // Shares this instance, including its vertex list.
        return this;
    }

    public InsideTestResult Clip(
        DrawableDrawContext context,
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

        bool clipped;
        QUAVIRA.Math.Bounds2D bounds = new Bounds2D();
        // Needs Bounds already set. The z of each box corner is dropped by the cast, giving the 2D
        // bounds passed to the clipper.
        foreach (Point3D corner in Bounds.GetCorners())
        {
            bounds.Update((Point2D)corner);
        }
        // Capacity matches the vertex count. Each vertex loses its z by the cast.
        QUAVIRA.Math.Geometry.Polygon2D polygon2d = new Polygon2D(polygon.Count);
        foreach (Point3D point in polygon)
        {
            polygon2d.Add((Point2D)point);
        }
        IList<IList<Point2D>> polygons = clipper.ClipPolygon(polygon2d, bounds, toClipCs, out clipped);
        InsideTestResult result;
        if (clipped)
        {
            if (polygons.Count == 0)
            {
                clippedDrawable = OutsideDrawable.Singleton;
                result = InsideTestResult.Outside;
            }
            else
            {
                DrawableList2D list = new DrawableList2D();
                clippedDrawable = list;
                foreach (IList<Point2D> polygon in polygons)
                {
                    Bounds2D bounds2d = new Bounds2D();
                    bounds2d.Update(polygon);
                    // The 2D pieces become 3D polygons with bounds built from their 2D extents.
                    list.Add(new PolygonDrawable(new Polygon3D(polygon), new Bounds3D(bounds2d)));
                }
                result = InsideTestResult.SomethingOutside;
            }
        }
        else
        {
            clippedDrawable = this;
            result = InsideTestResult.Inside;
        }
        return result;
    }

    // The vertices of the polygon.
    private System.Collections.Generic.IList<QUAVIRA.Math.Point3D> polygon;
}
