/*
 * Draws one geometry element, which does its own drawing with this item as its style. On GDI+ the
 * pen's color is set first, but its weight is left as the state holds it.
 */
using QUAVIRA.Drawing;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Drawing.GDI;

internal class SingleStroke(ArgbColor a, IGeometryElement b, bool c, short e) : StrokeStyle(a, e), ICadDrawable
{
    private readonly IGeometryElement element = b;
    private readonly bool filled = c;

    public void Render(GdiRenderState a)
    {
        ConfigurePen(a);
        element.Draw(a.Graphics, this, filled, a.Matrix, a);
    }

    public void Render(RasterContext a)
    {
        element.Draw(a.Graphics, a.Rasterizer, this, filled, a.Matrix, a);
    }

    public void UpdateBounds(Bounds3D a, Matrix4D b)
    {
        element.UpdateBounds(a, b);
    }

    public void Transform(ITransformer4D a, GraphicsConfig b)
    {
        element.Transform(a);
    }
}
