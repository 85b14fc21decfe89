/*
 * Static encoders and decoders for variable-length integers on a Stream, plus 4x4 matrix transfer
 * through the bit reader and writer. WriteUnsignedVarint and WriteUnsignedLongVarint use 7-bit
 * groups, least significant first, with 0x80 meaning more bytes follow. ReadUnsignedLongVarint
 * decodes that same layout. WriteModularShort and ReadModularInt instead work in 16-bit units
 * whose top bit is a continuation flag. The matrix methods move M00 through M33 row by row, as bit
 * doubles or as raw doubles.
 */
using System.IO;
using QUAVIRA.Cad.IO;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.IO.Dwg;

internal static class DwgPrimitiveCodec
{
	/// <summary>
	/// The loop stops below 64 so the final byte keeps bit 0x40 free as a sign flag. For example,
	/// 100 writes 0xE4 0x00 and -100 writes 0xE4 0x40; the magnitude is stored and the sign goes
	/// only in the last byte.
	/// </summary>
	public static void WriteModularInt(Stream stream, int value)
	{
		if (value < 0)
		{
			value = -value;
			while (value >= 64)
			{
				stream.WriteByte((byte)((value & 0x7F) | 0x80));
				value >>= 7;
			}
			stream.WriteByte((byte)(value | 0x40));
			return;
		}
		while (value >= 64)
		{
			stream.WriteByte((byte)((value & 0x7F) | 0x80));
			value >>= 7;
		}
		stream.WriteByte((byte)value);
	}

	/// <summary>
	/// Plain 7-bit groups with no sign bit. For example, 300 writes 0xAC 0x02.
	/// </summary>
	public static void WriteUnsignedVarint(Stream stream, uint value)
	{
		while (value >= 128)
		{
			stream.WriteByte((byte)((value & 0x7Fu) | 0x80));
			value >>= 7;
		}
		stream.WriteByte((byte)value);
	}

	/// <summary>
	/// Values below 32768 fit in one 16-bit unit, written low byte first. Larger values use two
	/// units, and bit 0x80 of the second byte marks that another unit follows. For example, 40000
	/// writes 0x40 0x9C 0x01 0x00, and ReadModularInt turns that back into 40000. The tracer is
	/// optional and, when present, brackets the bytes written.
	/// </summary>
	public static void WriteModularShort(Stream stream, uint value, DwgTracer tracer)
	{
		if (tracer != null)
		{
			tracer.BeginEntry(DwgTraceKind.DS_BINARY_DATA, value);
		}
		if (value >= 32768)
		{
			stream.WriteByte((byte)(value & 0xFF));
			stream.WriteByte((byte)(((value >> 8) & 0x7F) | 0x80));
			stream.WriteByte((byte)((value >> 15) & 0xFF));
			stream.WriteByte((byte)((value >> 23) & 0xFF));
		}
		else
		{
			stream.WriteByte((byte)(value & 0xFF));
			stream.WriteByte((byte)((value >> 8) & 0xFF));
		}
		if (tracer != null)
		{
			tracer.EndEntry();
		}
	}

	/// <summary>
	/// Same byte layout as WriteUnsignedVarint, but for 64 bits. Zero needs its own case because
	/// the loop would write nothing. The next shifted value is computed ahead of time so the
	/// continuation bit is set only when more bits remain. For example, 300 gives 0xAC then 0x02.
	/// </summary>
	public static void WriteUnsignedLongVarint(Stream stream, ulong value, DwgTracer tracer)
	{
		if (tracer != null)
		{
			tracer.BeginEntry(DwgTraceKind.DS_DATA, value);
		}
		if (value == 0)
		{
			stream.WriteByte(0);
		}
		else
		{
			for (ulong rest = value >> 7; value != 0; value = rest, rest = value >> 7)
			{
				byte b = (byte)(value & 0x7F);
				if (rest != 0)
				{
					b |= 0x80;
				}
				stream.WriteByte(b);
			}
		}
		if (tracer != null)
		{
			tracer.EndEntry();
		}
	}

	/// <summary>
	/// Decodes the layout written by WriteModularShort. The first unit supplies bits 0 to 14. Each
	/// following unit adds 8 bits from its low byte and 7 bits from its high byte, which is why
	/// shift starts at 15 and grows by 8 and then by 7.
	/// </summary>
	public static int ReadModularInt(Stream stream)
	{
		int shift = 15;
		byte low = StreamHelpers.ReadRequiredByte(stream);
		byte high = StreamHelpers.ReadRequiredByte(stream);
		int isLast = ((high & 0x80) == 0) ? 1 : 0;
		int result = low | ((high & 0x7F) << 8);
		while (isLast == 0)
		{
			low = StreamHelpers.ReadRequiredByte(stream);
			high = StreamHelpers.ReadRequiredByte(stream);
			isLast = (((high & 0x80) == 0) ? 1 : 0);
			result |= low << shift;
			shift += 8;
			result |= (high & 0x7F) << shift;
			shift += 7;
		}
		return result;
	}

	/// <summary>
	/// Inverse of WriteUnsignedLongVarint: it keeps OR-ing 7-bit groups at increasing shifts until
	/// it reads a byte without 0x80. For example, 0xAC 0x02 gives 44 | (2 &lt;&lt; 7) = 300.
	/// </summary>
	public static ulong ReadUnsignedLongVarint(Stream stream)
	{
		int shift = 0;
		byte b = StreamHelpers.ReadRequiredByte(stream);
		ulong result = (ulong)(b & 0x7F);
		if ((b & 0x80) != 0)
		{
			do
			{
				shift += 7;
				b = StreamHelpers.ReadRequiredByte(stream);
				result |= (ulong)(b & 0x7F) << shift;
			}
			while ((b & 0x80) != 0);
		}
		return result;
	}

	internal static Matrix4D ReadMatrix4D(DwgBitReader reader)
	{
		// The sixteen ReadBitDouble calls are evaluated left to right, so the constructor receives
		// the values in the order WriteMatrix4D writes them.
		return new Matrix4D(reader.ReadBitDouble(), reader.ReadBitDouble(), reader.ReadBitDouble(), reader.ReadBitDouble(), reader.ReadBitDouble(), reader.ReadBitDouble(), reader.ReadBitDouble(), reader.ReadBitDouble(), reader.ReadBitDouble(), reader.ReadBitDouble(), reader.ReadBitDouble(), reader.ReadBitDouble(), reader.ReadBitDouble(), reader.ReadBitDouble(), reader.ReadBitDouble(), reader.ReadBitDouble());
	}

	internal static void WriteMatrix4D(DwgBitWriter writer, Matrix4D matrix)
	{
		writer.WriteBitDouble(matrix.M00);
		writer.WriteBitDouble(matrix.M01);
		writer.WriteBitDouble(matrix.M02);
		writer.WriteBitDouble(matrix.M03);
		writer.WriteBitDouble(matrix.M10);
		writer.WriteBitDouble(matrix.M11);
		writer.WriteBitDouble(matrix.M12);
		writer.WriteBitDouble(matrix.M13);
		writer.WriteBitDouble(matrix.M20);
		writer.WriteBitDouble(matrix.M21);
		writer.WriteBitDouble(matrix.M22);
		writer.WriteBitDouble(matrix.M23);
		writer.WriteBitDouble(matrix.M30);
		writer.WriteBitDouble(matrix.M31);
		writer.WriteBitDouble(matrix.M32);
		writer.WriteBitDouble(matrix.M33);
	}

	/// <summary>
	/// Same element order as WriteMatrix4D but with raw doubles, so data written this way must be
	/// read back as raw doubles.
	/// </summary>
	internal static void WriteMatrix4DRaw(DwgBitWriter writer, Matrix4D matrix)
	{
		writer.WriteRawDouble(matrix.M00);
		writer.WriteRawDouble(matrix.M01);
		writer.WriteRawDouble(matrix.M02);
		writer.WriteRawDouble(matrix.M03);
		writer.WriteRawDouble(matrix.M10);
		writer.WriteRawDouble(matrix.M11);
		writer.WriteRawDouble(matrix.M12);
		writer.WriteRawDouble(matrix.M13);
		writer.WriteRawDouble(matrix.M20);
		writer.WriteRawDouble(matrix.M21);
		writer.WriteRawDouble(matrix.M22);
		writer.WriteRawDouble(matrix.M23);
		writer.WriteRawDouble(matrix.M30);
		writer.WriteRawDouble(matrix.M31);
		writer.WriteRawDouble(matrix.M32);
		writer.WriteRawDouble(matrix.M33);
	}
}
