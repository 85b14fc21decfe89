/*
 * Extends the GDI render state with a software rasterizer and passes every other argument
 * unchanged to the base constructor; items use the rasterizer to draw lines, points and shapes.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using QUAVIRA.Drawing;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Drawing.GDI;

internal class RasterContext(GraphicsConfig a, Graphics b, Rasterizer2D c, SmoothingMode? e, BlinnClipper4D g, Matrix4D i, ILineWeightScaler m, ILineWeightScaler o, float p, float r) : GdiRenderState(a, b, e, g, i, m, o, p, r)
{
    private Rasterizer2D rasterizer = c;

    public Rasterizer2D Rasterizer => rasterizer;
}
