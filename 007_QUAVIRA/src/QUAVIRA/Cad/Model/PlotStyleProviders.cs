/*
 * Builds a monochrome plot style by resolving the owner's color to ARGB and replacing it with a
 * grey of the same average brightness.
 */
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Drawing;

namespace QUAVIRA.Cad.Model {
public static class PlotStyleProviders {
    public static IPlotStyle GetMonochromePlotStyle(
        IPlotPropertyOwner plotPropertyOwner, DrawContext drawContext) {

        EntityColor entityColor = plotPropertyOwner.GetEntityColor(drawContext);
        ArgbColor argbColor = entityColor.ToArgbColor(drawContext.Config.IndexedColors);
        // Integer average of the three channels; for example, (255, 0, 0) gives 85, so the result
        // is grey (85, 85, 85). The maximum is 765 / 3 = 255, so the value always fits in a byte.
        int i = (argbColor.R + argbColor.G + argbColor.B) / 3;
        return new OverrideColorPlotStyle(Color.CreateFromRgb((byte)i, (byte)i, (byte)i), plotPropertyOwner, drawContext);
    }
}
}
