/*
 * Parses a CompObj stream in a fixed order: a 28-byte header that is skipped, an ANSI user type
 * and clipboard format, then an optional Unicode section holding the same two values. The getters
 * prefer the Unicode values and fall back to the ANSI ones when the Unicode entry is absent or
 * empty.
 */
using System.IO ;

namespace Storage.Windows.Ole {
  internal class CompObjStream {
    public const string CompObjStreamName = "\u0001CompObj" ;
    public const string CompObjStreamNameEscaped = "\\\u0001CompObj" ;
    private const int UnicodeMarker = 1907505652 ;

    private readonly string AnsiUserType ;
    private readonly ClipboardFormatName AnsiClipboardFormat ;
    private readonly string UnicodeUserType ;
    private readonly ClipboardFormatName UnicodeClipboardFormat ;

    internal CompObjStream ( BinaryReader r ) {
      OleBinaryReader.SkipBytes(r.BaseStream,28) ;
      this.AnsiUserType = OleBinaryReader.ReadCodePageString(r.BaseStream) ;
      this.AnsiClipboardFormat = new ClipboardFormatName(r,false) ;
      int v = r.ReadInt32() ;
      // A length outside 1 to 40 means no Unicode section follows. Otherwise that many bytes are
      // skipped, and the next int must equal UnicodeMarker or an IOException is thrown.
      if ( v <= 0 || v > 40 ) {
        this.UnicodeUserType = null ;
        this.UnicodeClipboardFormat = null ;
        return ;
      }
      OleBinaryReader.SkipReaderBytes(r,v) ;
      int m = r.ReadInt32() ;
      if ( m != CompObjStream.UnicodeMarker ) throw new IOException(StringTable.GetString(12233) + m.ToString()) ;
      this.UnicodeUserType = OleBinaryReader.ReadUnicodeString(r.BaseStream) ;
      this.UnicodeClipboardFormat = new ClipboardFormatName(r,true) ;
    }

    public ClipboardFormatName ClipboardFormat { get { return this.UnicodeClipboardFormat == null || !this.UnicodeClipboardFormat.HasContent ? this.AnsiClipboardFormat : this.UnicodeClipboardFormat ; } }

    public string UserType { get { return string.IsNullOrEmpty(this.UnicodeUserType) ? this.AnsiUserType : this.UnicodeUserType ; } }
  }
}
