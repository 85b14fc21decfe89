/*
 * Holds a 16-byte class GUID read from the stream, followed by a payload of the remaining bytes of
 * a block of the given length; OpenReader exposes that payload as a fresh in-memory reader.
 */
using System.IO;

namespace Storage.Windows.Ole {
  internal class ClassIdBlob {
    public readonly System.Guid ClassId;
    private readonly byte[] rawBytes;

    public ClassIdBlob(BinaryReader inputReader, int len) {
      ClassId = OleBinaryReader.ReadGuidValue(inputReader.BaseStream);
      Stream stream = inputReader.BaseStream;
      // The length must cover the GUID, and on seekable streams the payload must fit in what is
      // left; for example, len 16 gives an empty payload.
      if (len < 16 || (stream.CanSeek && (long)len - 16 > stream.Length - stream.Position))
        throw new EndOfStreamException();
      rawBytes = new byte[len - 16];
      OleBinaryReader.ReadFully(inputReader.BaseStream, rawBytes);
    }

    public BinaryReader OpenReader() {
      return new BinaryReader(new MemoryStream(rawBytes));
    }
  }
}
