/*
 * Base of the styled items. It stores a color and a line weight and applies them to the render
 * state's shared pen and brush instead of making new ones, so each item must set them again before
 * drawing.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using QUAVIRA.Drawing;

namespace QUAVIRA.Cad.Drawing.GDI;

internal abstract class StrokeStyle(ArgbColor a, short b)
{
    protected readonly ArgbColor BaseColor = a;
    private readonly int rgb = a.Argb & 16777215;
    private readonly short lineWeight = b;

    internal ArgbColor Color => BaseColor;

    internal float Weight => lineWeight;

    internal Pen PenForPass(GdiRenderState a, bool b)
    {
        Pen pen = a.pen;
        // A true flag selects weight 0 instead of the item's own; the pen color is left untouched.
        a.SetLineWeight(b ? (short) 0 : lineWeight);
        return pen;
    }

    internal Pen ConfigurePen(GdiRenderState a)
    {
        Pen pen = a.pen;
        pen.Color = (Color)BaseColor;
        return pen;
    }

    internal Pen ConfigurePenWithWeight(GdiRenderState a)
    {
        Pen pen = a.pen;
        pen.Color = (Color)BaseColor;
        a.SetLineWeight(lineWeight);
        return pen;
    }

    internal SolidBrush ConfigureBrush(GdiRenderState a)
    {
        SolidBrush solidBrush = a.brush;
        solidBrush.Color = (Color)BaseColor;
        return solidBrush;
    }
}
