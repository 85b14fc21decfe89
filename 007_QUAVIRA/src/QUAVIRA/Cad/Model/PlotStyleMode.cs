/*
 * Short choice between named plot styles (zero) and color dependent ones (one).
 */
#nullable disable
namespace QUAVIRA.Cad.Model;

public enum PlotStyleMode : short
{
  Named,
  ColorDependent,
}
