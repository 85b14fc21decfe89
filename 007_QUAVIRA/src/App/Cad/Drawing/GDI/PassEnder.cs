/*
 * Carries no geometry; rendering it switches the shared state back to normal line weight for the
 * items drawn after it.
 */
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Drawing.GDI;

internal class PassEnder : ICadDrawable
{
    public void Render(GdiRenderState a)
    {
        a.UseNormalLineWeight();
    }

    public void Render(RasterContext a)
    {
        a.UseNormalLineWeight();
    }

    public void UpdateBounds(Bounds3D a, Matrix4D b)
    {
    }

    public void Transform(ITransformer4D a, GraphicsConfig b)
    {
    }
}
