/*
 * Draws a straight segment between two 4D points projected by the state's matrix, using the item's
 * color and line weight on GDI+ or its packed ARGB value on the raster path; Transform rewrites
 * both endpoints in place.
 */
using QUAVIRA.Drawing;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Drawing.GDI;

internal class LineSegment(Vector4D a, Vector4D b, ArgbColor c, short e) : StrokeStyle(c, e), ICadDrawable
{
    private Vector4D start = a;

    private Vector4D end = b;

    public void Render(GdiRenderState a)
    {
        var point = a.Matrix.TransformToPointF(start);
        var point2 = a.Matrix.TransformToPointF(end);
        a.Graphics.DrawLine(ConfigurePenWithWeight(a), point.X, point.Y, point2.X, point2.Y);
    }

    public void Render(RasterContext a)
    {
        var point = a.Matrix.TransformTo2D(start);
        var point2 = a.Matrix.TransformTo2D(end);
        a.Rasterizer.DrawLineSegment(point, point2, BaseColor.ArgbUInt32);
    }

    public void UpdateBounds(Bounds3D a, Matrix4D b)
    {
        // Each endpoint extends the bounds after going through the given matrix, not the render
        // matrix.
        var point = b.Transform(start);
        a.Update(point);
        var point2 = b.Transform(end);
        a.Update(point2);
    }

    public void Transform(ITransformer4D a, GraphicsConfig b)
    {
        start = a.Transform(start);
        end = a.Transform(end);
    }
}
