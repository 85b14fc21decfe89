/*
 * Reads a length-prefixed block whose 32-bit length covers itself and the marker, so l = 13 yields
 * a 5-byte payload, after which 3 padding bytes are skipped to reach a 4-byte boundary. Lengths
 * under 8 store no payload, and PayloadData then returns a shared empty array; otherwise it
 * returns a copy.
 */
using System.IO ;

namespace Storage.Windows.Ole {
  internal class PayloadBlock {
    public readonly int Marker ;
    private readonly byte[] payloadBytes ;
    private static readonly byte[] EmptyPayload = new byte[0] ;

    public PayloadBlock ( BinaryReader r ) {
      int l = r.ReadInt32() ;
      this.Marker = r.ReadInt32() ;

      if ( l >= 8 ) {
        int n = l-8 ;
        if ( r.BaseStream.CanSeek && n > r.BaseStream.Length - r.BaseStream.Position ) throw new EndOfStreamException() ;
        this.payloadBytes = new byte[n];
        OleBinaryReader.ReadFully(r.BaseStream,this.payloadBytes);
        int m = l % 4 ;
        if ( m != 0 ) OleBinaryReader.SkipBytes(r.BaseStream,4-m);
      }

      else {
        this.payloadBytes = null ;
      }
    }

    public byte[] PayloadData { get { return this.payloadBytes==null ? PayloadBlock.EmptyPayload : (byte[])this.payloadBytes.Clone() ; } }
  }
}
