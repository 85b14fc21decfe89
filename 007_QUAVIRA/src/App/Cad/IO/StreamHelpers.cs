/*
 * Static helpers for the CAD readers and writers: a shared Windows-1252 encoding, creation and
 * cloning of PagedMemoryStream, and fixed-size reads and writes of integers and doubles. Each
 * numeric helper moves exactly the byte count of its type through LittleEndianBitConverter, so
 * results don't depend on the machine's byte order.
 */
namespace QUAVIRA.Cad.IO;

using System.IO;
using System.Text;
using QUAVIRA;
using QUAVIRA.Cad.IO.Dwg;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Text;
using QUAVIRA.IO;
using QUAVIRA.Text;

internal static class StreamHelpers
{
    public static readonly Encoding Windows1252Encoding;

    static StreamHelpers()
    {
        // Cloned so the fallback is set on a private copy, not on the instance
        // Encodings.GetEncoding hands out. Characters outside code page 1252 then go through
        // UnicodeEscapeFallback.
        Windows1252Encoding = (Encoding)Encodings.GetEncoding(1252).Clone();
        Windows1252Encoding.EncoderFallback = new UnicodeEscapeFallback();
    }

    public static PagedMemoryStream ClonePagedStream(PagedMemoryStream pagedMemoryStream)
    {
        return new PagedMemoryStream(pagedMemoryStream);
    }

    public static PagedMemoryStream CreatePagedStream(Stream stream, long position, MemoryPageCache memoryPageCache)
    {
        // The caller's stream position is saved and restored so that building the paged view
        // doesn't move it. A MemoryStream is wrapped directly, while any other stream is paged
        // through memoryPageCache using its page size.
        long num = stream.Position;
        PagedMemoryStream result = ((stream is MemoryStream stream2) ? new PagedMemoryStream(stream2, position) : new PagedMemoryStream(stream, position, memoryPageCache.PageSize, memoryPageCache));
        stream.Position = num;
        return result;
    }

    public static byte ReadRequiredByte(Stream stream)
    {
        // ReadByte returns -1 at end of stream, and that is turned here into EndOfStreamException.
        int num = stream.ReadByte();
        if (num < 0)
        {
            throw new EndOfStreamException();
        }

        return (byte)num;
    }

    public static byte[] ReadExactBytes(Stream stream, int count)
    {
        byte[] array = new byte[count];
        // Only one Read call is made, and a result shorter than count throws rather than returning
        // a partly filled array.
        int num = stream.Read(array, 0, count);
        if (num < count)
        {
            throw new EndOfStreamException();
        }

        return array;
    }

    public static short ReadInt16(Stream stream)
    {
        byte[] array = new byte[2];
        stream.Read(array, 0, 2);
        // Byte 0 is the low byte, so bytes 0x34, 0x12 give 0x1234.
        return LittleEndianBitConverter.ToInt16(array, 0);
    }

    public static void WriteInt16(Stream stream, short value)
    {
        byte[] bytes = LittleEndianBitConverter.GetBytes(value);
        stream.Write(bytes, 0, 2);
    }

    public static ushort ReadUInt16(Stream stream)
    {
        byte[] array = new byte[2];
        stream.Read(array, 0, 2);
        return LittleEndianBitConverter.ToUInt16(array, 0);
    }

    public static void WriteUInt16Traced(Stream stream, ushort value, DwgTracer tracer)
    {
        // The tracer is optional. When present, the entry is opened before and closed after the
        // two bytes are written, so it brackets exactly this value.
        if (tracer != null)
        {
            tracer.BeginEntry(DwgTraceKind.UInt16, value);
        }

        byte[] bytes = LittleEndianBitConverter.GetBytes(value);
        stream.Write(bytes, 0, 2);
        if (tracer != null)
        {
            tracer.EndEntry();
        }
    }

    public static void WriteUInt16(Stream stream, ushort value)
    {
        byte[] bytes = LittleEndianBitConverter.GetBytes(value);
        stream.Write(bytes, 0, 2);
    }

    public static int ReadInt32(Stream stream)
    {
        byte[] array = new byte[4];
        stream.Read(array, 0, 4);
        return LittleEndianBitConverter.ToInt32(array, 0);
    }

    public static double ReadDouble(Stream stream)
    {
        byte[] array = new byte[8];
        stream.Read(array, 0, 8);
        return LittleEndianBitConverter.ToDouble(array, 0);
    }

    public static void WriteInt32(Stream stream, int value)
    {
        // Always writes four bytes, low byte first; for example, 1 becomes 01 00 00 00.
        byte[] bytes = LittleEndianBitConverter.GetBytes(value);
        stream.Write(bytes, 0, 4);
    }

    public static uint ReadUInt32(Stream stream)
    {
        byte[] array = new byte[4];
        stream.Read(array, 0, 4);
        return LittleEndianBitConverter.ToUInt32(array, 0);
    }

    public static void WriteUInt32(Stream stream, uint value)
    {
        byte[] bytes = LittleEndianBitConverter.GetBytes(value);
        stream.Write(bytes, 0, 4);
    }

    public static long ReadInt64(Stream stream)
    {
        byte[] array = new byte[8];
        stream.Read(array, 0, 8);
        return LittleEndianBitConverter.ToInt64(array, 0);
    }

    public static void WriteInt64(Stream stream, long value)
    {
        byte[] bytes = LittleEndianBitConverter.GetBytes(value);
        stream.Write(bytes, 0, 8);
    }

    public static ulong ReadUInt64(Stream stream)
    {
        byte[] array = new byte[8];
        stream.Read(array, 0, 8);
        return LittleEndianBitConverter.ToUInt64(array, 0);
    }

    public static void WriteUInt64(Stream stream, ulong value)
    {
        byte[] bytes = LittleEndianBitConverter.GetBytes(value);
        stream.Write(bytes, 0, 8);
    }

    public static void WriteDouble(Stream stream, double value)
    {
        byte[] bytes = LittleEndianBitConverter.GetBytes(value);
        stream.Write(bytes, 0, 8);
    }
}
