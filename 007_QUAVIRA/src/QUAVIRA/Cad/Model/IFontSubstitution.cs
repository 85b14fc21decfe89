using System.Collections.Generic;

#nullable disable
namespace QUAVIRA.Cad.Model;

/// <summary>
///   Used by TextStyle for font substitution.
/// </summary>
public interface IFontSubstitution
{
  /// <summary>
  ///   Get the preferred substitution font file names for a font file name. The first one that you find in the file
  ///   system will be used.
  /// </summary>
  /// <param name="fontFilename"></param>
  /// <returns></returns>
  IList<string> GetPreferredSubstitionFontFileNames(string fontFilename);

  /// <summary>
  ///   Get the preferred substitution font family names for a font file name. The first one that you find in the file
  ///   system will be used.
  /// </summary>
  /// <param name="fontFamilyName"></param>
  /// <returns></returns>
  IList<string> GetPreferredSubstitionFontFamilyNames(string fontFamilyName);
}
