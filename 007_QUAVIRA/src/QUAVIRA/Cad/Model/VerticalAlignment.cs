#nullable disable
namespace QUAVIRA.Cad.Model;

/// <summary>
///   Represents vertical alignment options.
/// </summary>
public enum VerticalAlignment : short
{
  /// <summary>
  ///   Aligned at top.
  /// </summary>
  Top,
  /// <summary>
  ///   Aligned in middle.
  /// </summary>
  Middle,
  /// <summary>
  ///   Aligned at bottom.
  /// </summary>
  Bottom,
}
