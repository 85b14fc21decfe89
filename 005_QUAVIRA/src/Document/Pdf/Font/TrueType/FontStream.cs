using System.Collections.Generic;
using System.IO;

namespace Document.Pdf.Font.TrueType;

/// <summary>
/// Reads and writes the data types of a TrueType font file over a stream. TrueType stores every
/// value big-endian (most significant byte first).
/// </summary>
internal class FontStream
{
    private readonly Stream stream;

    private readonly Stack<long> positions = new Stack<long>();

    public FontStream(Stream stream)
    {
        this.stream = stream;
    }

    public long Position
    {
        get { return stream.Position; }
        set { stream.Position = value; }
    }

    /// <summary>
    /// Saves the position, to be restored by <see cref="PopPosition"/>.
    /// </summary>
    public void PushPosition()
    {
        positions.Push(stream.Position);
    }

    public void PopPosition()
    {
        stream.Position = positions.Pop();
    }

    public void Skip(long count)
    {
        stream.Seek(count, SeekOrigin.Current);
    }

    /// <summary>
    /// Returns the number of bytes read, fewer than count only at the end of the stream.
    /// </summary>
    public int Read(byte[] buffer, int offset, int count)
    {
        int total = 0;
        while (total < count)
        {
            int read = stream.Read(buffer, offset + total, count - total);
            if (read <= 0)
                break;
            total += read;
        }
        return total;
    }

    public void Write(byte[] buffer, int offset, int count)
    {
        stream.Write(buffer, offset, count);
    }

    private ulong ReadBigEndian(int size)
    {
        ulong value = 0;
        for (int i = 0; i < size; i++)
        {
            int b = stream.ReadByte();
            if (b < 0)
                throw new EndOfStreamException();
            value = (value << 8) | (uint)b;
        }
        return value;
    }

    private void WriteBigEndian(ulong value, int size)
    {
        for (int i = size - 1; i >= 0; i--)
            stream.WriteByte((byte)(value >> (8 * i)));
    }

    public ushort ReadUInt16() { return (ushort)ReadBigEndian(2); }

    public short ReadInt16() { return (short)ReadBigEndian(2); }

    public uint ReadUInt32() { return (uint)ReadBigEndian(4); }

    public int ReadInt32() { return (int)ReadBigEndian(4); }

    /// <summary>
    /// A 16.16 fixed-point number, returned as its 32 raw bits.
    /// </summary>
    public int ReadFixed() { return ReadInt32(); }

    /// <summary>
    /// A signed distance in font units.
    /// </summary>
    public short ReadFWord() { return ReadInt16(); }

    public ushort ReadUFWord() { return ReadUInt16(); }

    /// <summary>
    /// Seconds since 1904-01-01 00:00, in 64 bits.
    /// </summary>
    public long ReadLongDateTime() { return (long)ReadBigEndian(8); }

    public void WriteUInt16(ushort value) { WriteBigEndian(value, 2); }

    public void WriteInt16(short value) { WriteBigEndian((ushort)value, 2); }

    public void WriteUInt32(uint value) { WriteBigEndian(value, 4); }

    public void WriteInt32(int value) { WriteBigEndian((uint)value, 4); }

    public void WriteFixed(int value) { WriteInt32(value); }

    public void WriteFWord(short value) { WriteInt16(value); }

    public void WriteUFWord(ushort value) { WriteUInt16(value); }

    public void WriteLongDateTime(long value) { WriteBigEndian((ulong)value, 8); }
}
