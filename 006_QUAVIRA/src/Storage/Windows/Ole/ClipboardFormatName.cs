/*
 * Reads one clipboard format entry from a binary stream. The entry starts with a 32-bit value that
 * is zero for an empty entry, one of two marker values followed by a standard format code, or
 * otherwise the length of a name string that follows. A marker entry sets Format and leaves
 * FormatName null; every other entry leaves Format null.
 */
using System ;
using System.IO ;

namespace Storage.Windows.Ole {
  internal class ClipboardFormatName {
    private const uint StandardFormatMarker1 = 4294967294 ;
    private const uint StandardFormatMarker2 = uint.MaxValue ;
    public readonly StandardClipboardFormat? Format ;
    public readonly string FormatName ;

    internal ClipboardFormatName ( BinaryReader r , bool unicode ) {
      uint l = r.ReadUInt32() ;
      if ( l == 0 ) { this.Format = null ; this.FormatName = "" ; return ; }
      // A code not defined in StandardClipboardFormat throws IOException. Code 0 is defined as
      // Unknown, so it still yields a non-null Format and makes HasContent true.
      if ( l == StandardFormatMarker1 || l == StandardFormatMarker2 ) {
        uint c = r.ReadUInt32() ;
        this.Format = ClipboardFormatName.FormatFromCode(c) ;
        if ( this.Format == null ) throw new IOException(StringTable.GetString(11793) + c.ToString() + StringTable.GetString(11830)) ;
        this.FormatName = null ;
        return ;
      }
      this.Format = null ;
      // The length counts characters for Unicode names and bytes for ANSI names. On a seekable
      // stream it is checked against the remaining bytes before the buffer is allocated.
      ClipboardFormatName.EnsureAvailable(r.BaseStream,l) ;
      if ( unicode ) {
        char[] n = new char[l] ;
        for ( int i = 0 ; i < n.Length ; i++ ) n[i] = r.ReadChar() ;
        // A single trailing NUL is dropped, so l = 5 with "Text\0" gives "Text"; a name without a
        // trailing NUL keeps all l characters.
        this.FormatName = n[n.Length-1] == 0 ? new string(n,0,n.Length-1) : new string(n) ;
      }
      else {
        byte[] b = new byte[l] ;
        OleBinaryReader.ReadFully(r.BaseStream,b) ;
        this.FormatName = b[b.Length-1] == 0 ? OleBinaryReader.AnsiEncoding.GetString(b,0,b.Length-1) : OleBinaryReader.AnsiEncoding.GetString(b) ;
      }
    }

    private static void EnsureAvailable ( Stream s , long n ) {
      if ( s.CanSeek && n > s.Length - s.Position ) throw new EndOfStreamException() ;
    }

    private static StandardClipboardFormat? FormatFromCode ( uint a ) { return Enum.IsDefined(typeof(StandardClipboardFormat),a) ? (StandardClipboardFormat?)a : null; }

    public bool HasContent { get { return this.Format != null || !string.IsNullOrEmpty(this.FormatName) ; } }

    // Partly based on https://msdn.microsoft.com/en-us/library/windows/desktop/ff729168.aspx
    // (not all formats mentioned there are listed here)
    public enum StandardClipboardFormat : uint {
      Unknown = 0 ,
      BitMap = 2 ,
      MetaFilePict = 3 ,
      DeviceIndependentBitMap = 8 ,
      EnhancedMetaFile = 14 ,
    }
  }
}
