/*
 * Short choice of standard snap (zero) or isometric snap (one).
 */
#nullable disable
namespace QUAVIRA.Cad.Model;

public enum SnapStyle : short
{
  Standard,
  Isometric,
}
