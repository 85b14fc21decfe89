/*
 * Decodes bytes with the code page fixed at construction and stops at the first NUL, so the bytes
 * of "AB\0C" yield "AB"; IsUnicode always reports false.
 */
using System.Text ;

namespace Storage.Windows.Ole {
  internal class CodePageStringReader : IHashEncoder {
    private readonly Encoding CpEnc ;

    internal CodePageStringReader ( int cp ) { this.CpEnc = Encoding.GetEncoding(cp) ; }

    public string Encode ( byte[] b ) {
      string s = this.CpEnc.GetString(b) ;
      int n = s.Length ;
      for ( int i = 0 ; i < n ; ++i ) {
        if ( s[i] == '\0' ) return s.Substring(0,i) ;
      }
      return s ;
    }

    public bool IsUnicode ( ) { return false ; }
  }
}
