#nullable disable
namespace QUAVIRA.Cad.Model;

/// <summary>
///   ValueUnitType enumeration.
/// </summary>
public enum ValueUnitType
{
  /// <summary>
  /// Values are powers of two, and AngleNotTransformed sits on a high bit, but the enum has no
  /// Flags attribute, so ToString will not list combined values.
  /// </summary>
  None = 0,
  Distance = 1,
  Angle = 2,
  Area = 4,
  Volume = 8,
  Currency = 16, // 0x00000010
  Percentage = 32, // 0x00000020
  AngleNotTransformed = 65536, // 0x00010000
}
