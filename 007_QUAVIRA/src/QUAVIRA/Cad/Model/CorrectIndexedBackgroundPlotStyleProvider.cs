using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Drawing;

namespace QUAVIRA.Cad.Model
{
  /// <summary>
  /// Gives plot styles that replace indexed colors equal to the background
  /// color by a contrasting color.
  /// </summary>
  public class CorrectIndexedBackgroundPlotStyleProvider
  {
    private readonly ArgbColor m_backgroundColor;
    private readonly ArgbColor m_alternativeColor;

    /// <summary>
    /// Initializes a new instance of the 
    /// <see cref="CorrectIndexedBackgroundPlotStyleProvider"/> class.
    /// </summary>
    /// <param name="backgroundColor">
    /// The background color for which to give plot styles, i.e. the color
    /// which will appear black in black and white prints.
    /// </param>
    public CorrectIndexedBackgroundPlotStyleProvider(ArgbColor backgroundColor)
    {
      m_backgroundColor = backgroundColor;
      // Black on a bright background, white otherwise, so a swapped colour always contrasts with
      // the background it would vanish into.
      m_alternativeColor =
        ArgbColor.IsBrightColor(backgroundColor)
          ? ArgbColors.Black
          : ArgbColors.White;
    }

    /// <summary>
    /// Gets the plot style for the given plot property owner.
    /// </summary>
    /// <param name="plotPropertyOwner">The owner of the plot properties.</param>
    /// <param name="drawContext">The draw context.</param>
    /// <returns>
    /// A plot style overriding the color if it is an indexed color equal to the
    /// background color, otherwise the default plot style.
    /// </returns>
    public IPlotStyle GetPlotStyle(IPlotPropertyOwner plotPropertyOwner, DrawContext drawContext)
    {
      EntityColor entityColor = plotPropertyOwner.GetEntityColor(drawContext);
      // Only indexed colours are swapped; a true colour that happens to equal the background keeps
      // the default plot style.
      if (entityColor.ColorType == ColorType.ByColorIndex && entityColor.ToArgbColor() == m_backgroundColor)
      {
        return new OverrideColorPlotStyle(m_alternativeColor, plotPropertyOwner, drawContext);
      }
      return new DefaultPlotStyle(plotPropertyOwner, drawContext);
    }
  }
}
