/*
 * Carries no geometry; rendering it switches the shared state to scaled line weight for the items
 * drawn after it.
 */
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Drawing.GDI;

internal class PassStarter : ICadDrawable
{
    public void Render(GdiRenderState a)
    {
        a.UseScaledLineWeight();
    }

    public void Render(RasterContext a)
    {
        a.UseScaledLineWeight();
    }

    public void UpdateBounds(Bounds3D a, Matrix4D b)
    {
    }

    public void Transform(ITransformer4D a, GraphicsConfig b)
    {
    }
}
