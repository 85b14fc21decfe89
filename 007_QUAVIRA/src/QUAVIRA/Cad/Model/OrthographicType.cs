/*
 * Unsigned short naming six orthographic views, with None as zero.
 */
#nullable disable
namespace QUAVIRA.Cad.Model;

public enum OrthographicType : ushort
{
  None,
  Top,
  Bottom,
  Front,
  Back,
  Left,
  Right,
}
