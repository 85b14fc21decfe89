/*
 * Returns true only for the Gb2312, Ansi950, Johab, Ksc5601 and Dos932 code pages, and false for
 * any other.
 */
namespace QUAVIRA.Cad.Model
{
  internal static class CodePageHelper {
    public static bool IsDoubleByteCodePage(DrawingCodePage cp) {
      if (cp == DrawingCodePage.Gb2312 || cp == DrawingCodePage.Ansi950 || cp == DrawingCodePage.Johab || cp == DrawingCodePage.Ksc5601 || cp == DrawingCodePage.Dos932) {
      return true;
      }
      return false;
    }
  }
}
