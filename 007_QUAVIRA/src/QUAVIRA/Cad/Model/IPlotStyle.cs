/*
 * Read-only plot style made of a color, a short line weight and a float screening value.
 */
#nullable disable
namespace QUAVIRA.Cad.Model;

public interface IPlotStyle
{
  Color Color { get; }

  short LineWeight { get; }

  float ScreeningNormalized { get; }
}
