/*
 * For DXF versions before Dxf15, upper-cases a name only when it matches, ignoring case, a
 * reserved name or starts with a reserved prefix; the static constructor loads both upper-cased
 * before first use.
 */
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Model;

namespace QUAVIRA.Cad.IO {
  /// <summary>
  /// Collection of DXF writer utilities.
  /// </summary>
  internal static class LegacyNameNormalizer {
    private static readonly string reservedName;
    private static readonly string reservedPrefix;

    internal static string NormalizeName(DxfVersion version, string name) {
      if (version < DxfVersion.Dxf15 && name != null) {
        string text = name.ToUpperInvariant();
        if (text == reservedName) {
          return text;
        }
        if (text.StartsWith(reservedPrefix)) {
          return text;
        }
      }
      // Null names, newer versions and all other names come back unchanged.
      return name;
    }

    static LegacyNameNormalizer() {
      reservedName = global::StringLookup.GetString(59234).ToUpperInvariant();
      reservedPrefix = global::StringLookup.GetString(59226).ToUpperInvariant();
    }
  }
}
