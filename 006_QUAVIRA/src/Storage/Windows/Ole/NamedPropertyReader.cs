/*
 * Parses a dictionary of property ids mapped to names. It reads a count, then for each entry an
 * id, a length and the name bytes. The name bytes are decoded by the given encoder. The
 * IPropertyInfo members return fixed empty values.
 */
using System.IO;

namespace Storage.Windows.Ole {
  internal class NamedPropertyReader : IPropertyInfo {
    public const uint DefaultKey = 0;

    internal readonly System.Collections.Generic.Dictionary<uint, string> Names
      = new System.Collections.Generic.Dictionary<uint, string>();

    internal NamedPropertyReader(BinaryReader source, IHashEncoder encoding) {
      int nEntries = source.ReadInt32();
      for (int iEntry = 0; iEntry < nEntries; iEntry++) {
        uint propID = source.ReadUInt32();
        int nb = source.ReadInt32();
        if (encoding.IsUnicode()) {
          // In Unicode mode the length counts two-byte characters, so the number of bytes read is
          // twice nb.
          byte[] bytes = new byte[CheckedLength(source, 2L * nb)];
          OleBinaryReader.ReadFully(source.BaseStream, bytes);
          // Padded to a multiple of 4 inside the dictionary.
          // Padding is calculated on bytes.
          int m = bytes.Length % 4;
          // Example: nb 3 gives 6 bytes, 6 % 4 = 2, so 2 padding bytes are skipped to reach the
          // next 4-byte boundary.
          if (m > 0) OleBinaryReader.SkipReaderBytes(source, 4 - m);
          Names[propID] = encoding.Encode(bytes);
        } else {
          // In non-Unicode mode the length is a byte count, and no padding is skipped.
          byte[] bytes = new byte[CheckedLength(source, nb)];
          OleBinaryReader.ReadFully(source.BaseStream, bytes);
          Names[propID] = encoding.Encode(bytes);
        }
      }
    }
    /// <summary>
    /// Rejects negative or oversized lengths, and on seekable streams any length beyond the
    /// remaining bytes, before an array is allocated.
    /// </summary>
    private static int CheckedLength(BinaryReader source, long count) {
      Stream stream = source.BaseStream;
      if (count < 0 || count > int.MaxValue
          || (stream.CanSeek && count > stream.Length - stream.Position))
        throw new EndOfStreamException();
      return (int)count;
    }

    /// <summary>
    /// As an IPropertyInfo item the dictionary reports key 0, the Null kind and no text or value.
    /// </summary>
    public uint Id2 { get { return DefaultKey; } }
    public string Text { get { return null; } }
    public PropertyType Kind { get { return PropertyType.Null; } }
    public object Value4 { get { return null; } }
  }
}
