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
  /// <summary>A short vertical line upward from the point.</summary>
  VerticalLine,
  /// <summary>A circle around the symbol (added to one of the above).</summary>
  Circle = 32,
  /// <summary>A square around the symbol (added to one of the above).</summary>
  Square = 64,
}
