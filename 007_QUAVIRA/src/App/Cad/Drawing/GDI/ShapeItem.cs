/*
 * Draws a 4D shape either filled with the shared brush or outlined with the weighted pen.
 * Transform replaces the shape with a flattened, transformed copy.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using QUAVIRA.Drawing;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Drawing.GDI;

internal class ShapeItem(ArgbColor a, IShape4D b, short c) : StrokeStyle(a, c), ICadDrawable
{
    private IShape4D shape = b;

    public void Render(GdiRenderState a)
    {
        using var graphicsPath = shape.ToGraphicsPath(a.Matrix);
        if (shape.IsFilled)
        {
            a.Graphics.FillPath(ConfigureBrush(a), graphicsPath);
            return;
        }

        var pen = ConfigurePenWithWeight(a);
        try
        {
            // GDI+ reports some drawing failures as OutOfMemoryException; a pen wider than 1 is
            // narrowed to 1 and the path is drawn once more. At width 1 or less the error is
            // swallowed and nothing is drawn. The narrowing is made on the render state's shared
            // pen.
            a.Graphics.DrawPath(pen, graphicsPath);
        }
        catch (OutOfMemoryException)
        {
            if (pen.Width > 1f)
            {
                pen.Width = 1f;
                a.Graphics.DrawPath(pen, graphicsPath);
            }
        }
    }

    public void Render(RasterContext a)
    {
        if (shape.IsFilled)
        {
            using var graphicsPath = ShapeTool.ToGraphicsPath(shape.ToShape2D(a.Matrix));
            a.Graphics.FillPath(ConfigureBrush(a), graphicsPath);
            return;
        }

        var path = shape.ToShape2D(a.Matrix);
        // The rasterizer takes a GeneralShape2D, so other shape types are wrapped.
        var shape2D = path as GeneralShape2D ?? new GeneralShape2D(path, true);
        a.Rasterizer.DrawShape(shape2D, Color.ArgbUInt32);
    }

    public void UpdateBounds(Bounds3D a, Matrix4D b)
    {
        shape.UpdateBounds(a, b);
    }

    public void Transform(ITransformer4D a, GraphicsConfig b)
    {
        // Each call flattens again to ShapeFlattenEpsilon, so curves become line pieces from the
        // first transform on.
        shape = shape.GetFlattened(a, b.ShapeFlattenEpsilon);
    }
}
