/*
 * Draws several geometry elements as one styled item. On GDI+ all elements go into a single path
 * that is filled with the shared brush or stroked with the weighted pen. On the raster path a
 * filled group still uses GDI+, while an outline lets each element draw itself through the
 * rasterizer.
 */
using System.Drawing.Drawing2D;
using QUAVIRA.Drawing;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Drawing.GDI;

internal class PathGroup(ArgbColor a, IGeometryElement[] b, bool c, short e) : StrokeStyle(a, e), ICadDrawable
{
    private readonly IGeometryElement[] elements = b;
    private readonly bool filled = c;

    public void Render(GdiRenderState a)
    {
        using GraphicsPath graphicsPath = new GraphicsPath();
        // One shared path means a single fill over all elements and a single DrawPath for the
        // outline.
        for (int i = 0; i < elements.Length; i++)
        {
            elements[i].Draw(graphicsPath, filled, a.Matrix);
        }

        if (filled)
        {
            a.Graphics.FillPath(ConfigureBrush(a), graphicsPath);
        }
        else
        {
            a.Graphics.DrawPath(ConfigurePenWithWeight(a), graphicsPath);
        }
    }

    public void Render(RasterContext a)
    {
        if (filled)
        {
            using GraphicsPath graphicsPath = new GraphicsPath();
            for (int i = 0; i < elements.Length; i++)
            {
                elements[i].Draw(graphicsPath, filled, a.Matrix);
            }

            a.Graphics.FillPath(ConfigureBrush(a), graphicsPath);
            return;
        }

        for (int j = 0; j < elements.Length; j++)
        {
            // The group passes itself as the style, so each element can read its color and weight.
            elements[j].Draw(a.Graphics, a.Rasterizer, this, filled, a.Matrix, a);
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
