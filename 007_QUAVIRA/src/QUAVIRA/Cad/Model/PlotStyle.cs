/*
 * Two plot styles take every property from DefaultPlotStyle except one, which they fix to a value
 * given to the constructor: the color in one case, the line weight in the other.
 */
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Drawing;

namespace QUAVIRA.Cad.Model {
public class OverrideColorPlotStyle : DefaultPlotStyle {
    public OverrideColorPlotStyle(
        Color color, IPlotPropertyOwner plotPropertyOwner, DrawContext drawContext) :
        base(plotPropertyOwner, drawContext) {

        this.color = color;
    }

    /// <summary>
    /// Returns the constructor's color whatever color the owner has.
    /// </summary>
    public override Color Color {
        get { return this.color; }
    }

    private readonly Color color;
}

public class OverrideLineWeightPlotStyle : DefaultPlotStyle {
    public OverrideLineWeightPlotStyle(
        short lineWeight, IPlotPropertyOwner plotPropertyOwner, DrawContext drawContext) :
        base(plotPropertyOwner, drawContext) {

        this.lineWeight = lineWeight;
    }

    public override short LineWeight {
        get { return this.lineWeight; }
    }

    private readonly short lineWeight;
}
}
