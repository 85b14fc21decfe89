/*
 * Short choice of applying the line type per segment (zero) or continuously (one).
 */
#nullable disable
namespace QUAVIRA.Cad.Model;

public enum PolylineLineTypeGeneration : short
{
  PerSegment,
  Continuous,
}
