/*
 * Draws an array of geometry elements one by one, each with this item as its style. On GDI+ the
 * pen color is set once before the loop and the line weight is left unchanged. Bounds and
 * transform calls go to every element.
 */
using QUAVIRA.Drawing;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Drawing.GDI;

internal class StrokeGroup(ArgbColor a, IGeometryElement[] b, bool c, short e) : StrokeStyle(a, e), ICadDrawable
{
    private readonly IGeometryElement[] elements = b;
    private readonly bool filled = c;

    public void Render(GdiRenderState a)
    {
        ConfigurePen(a);
        for (int i = 0; i < elements.Length; i++)
        {
            elements[i].Draw(a.Graphics, this, filled, a.Matrix, a);
        }
    }

    public void Render(RasterContext a)
    {
        for (int i = 0; i < elements.Length; i++)
        {
            elements[i].Draw(a.Graphics, a.Rasterizer, this, filled, a.Matrix, a);
        }
    }

    public void UpdateBounds(Bounds3D a, Matrix4D b)
    {
        for (int i = 0; i < elements.Length; i++)
        {
            elements[i].UpdateBounds(a, b);
        }
    }

    public void Transform(ITransformer4D a, GraphicsConfig b)
    {
        for (int i = 0; i < elements.Length; i++)
        {
            elements[i].Transform(a);
        }
    }
}
