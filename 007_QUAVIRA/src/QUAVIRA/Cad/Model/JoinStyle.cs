/*
 * Four line join kinds stored in a byte, with None as zero.
 */
#nullable disable
namespace QUAVIRA.Cad.Model;

public enum JoinStyle : byte
{
  None,
  Round,
  Angle,
  Flat,
}
