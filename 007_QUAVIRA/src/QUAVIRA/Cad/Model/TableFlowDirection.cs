/*
 * Short table flow direction: Down is zero and Up is one.
 */
#nullable disable
namespace QUAVIRA.Cad.Model;

public enum TableFlowDirection : short
{
  Down,
  Up,
}
