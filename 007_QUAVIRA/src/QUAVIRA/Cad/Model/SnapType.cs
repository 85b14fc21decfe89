/*
 * Short choice of grid snapping (zero) or polar snapping (one).
 */
#nullable disable
namespace QUAVIRA.Cad.Model;

public enum SnapType : short
{
  Grid,
  Polar,
}
