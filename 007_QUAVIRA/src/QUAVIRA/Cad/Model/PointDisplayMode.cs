#nullable disable
namespace QUAVIRA.Cad.Model;

/// <summary>
/// Point is 0 and None is 1, so the default is Point, not None.
/// </summary>
public enum PointDisplayMode : short
{
  Point,
  None,
  PlusSign,
  XSign,
}
