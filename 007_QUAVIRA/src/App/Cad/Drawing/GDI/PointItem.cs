/*
 * Draws a single 4D point as one pixel in the item's color, on GDI+ or on the rasterizer;
 * Transform moves the point in place.
 */
using System.Drawing;
using QUAVIRA.Drawing;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Drawing.GDI;

internal class PointItem(Vector4D a, ArgbColor b, short c) : StrokeStyle(b, c), ICadDrawable
{
    private Vector4D position = a;

    public void Render(GdiRenderState a)
    {
        var point = a.Matrix.TransformToPointF(position);
        // The int cast truncates toward zero, so 3.9 lands on pixel 3 and -0.5 on pixel 0.
        GdiResourceCache.DrawPixel(a.Graphics, (Color)BaseColor, (int)point.X, (int)point.Y);
    }

    public void Render(RasterContext a)
    {
        var point = a.Matrix.TransformTo2D(position);
        a.Rasterizer.DrawPoint(point.X, point.Y, Color.ArgbUInt32);
    }

    public void UpdateBounds(Bounds3D a, Matrix4D b)
    {
        var point = b.Transform(position);
        a.Update(point);
    }

    public void Transform(ITransformer4D a, GraphicsConfig b)
    {
        position = a.Transform(position);
    }
}
