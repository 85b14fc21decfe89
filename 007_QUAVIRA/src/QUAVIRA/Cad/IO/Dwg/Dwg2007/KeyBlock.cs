/*
 * Builds and writes a 40-byte block of five 64-bit keys: two drawn from a MersenneTwister, one
 * carrying encoded flags, and two CRC-64 values derived from the rest. Initialize must run before
 * WriteTo, or all five keys are written as zero.
 */
using System.IO;

namespace QUAVIRA.Cad.IO.Dwg.Dwg2007;

internal class KeyBlock
{
	private ulong key1;

	private ulong key2;

	private ulong key3;

	private ulong key4;

	private ulong key5;

	public ulong Key1 => key1;

	public ulong Key2 => key2;

	public ulong Key3 => key3;

	public ulong Key4 => key4;

	public ulong Key5 => key5;

	/// <summary>
	/// Order matters here. Key1 reads key3 and key4, and key2 also reads key1, so ComputeKey1 must
	/// run first. Only flag bits 0 to 9 survive EncodeFlags.
	/// </summary>
	public void Initialize(ulong flags, MersenneTwister random)
	{
		key3 = random.NextUInt64();
		key4 = random.NextUInt64();
		key5 = random.EncodeFlags((uint)(flags & 0xFFFF));
		ComputeKey1();
		ComputeKey2();
	}

	/// <summary>
	/// Writes key1 through key5 in order, each as 8 little-endian bytes.
	/// </summary>
	public void WriteTo(Stream stream)
	{
		stream.Write(LittleEndianBitConverter.GetBytes(key1), 0, 8);
		stream.Write(LittleEndianBitConverter.GetBytes(key2), 0, 8);
		stream.Write(LittleEndianBitConverter.GetBytes(key3), 0, 8);
		stream.Write(LittleEndianBitConverter.GetBytes(key4), 0, 8);
		stream.Write(LittleEndianBitConverter.GetBytes(key5), 0, 8);
	}

	private void ComputeKey1()
	{
		// Eight values are chained by rotations whose counts come from earlier values. Their 64
		// bytes exactly fill the stream's 64-byte capacity, so GetBuffer holds only written data.
		ulong[] values = new ulong[8];
		values[0] = RotateLeft(key3, key4);
		values[1] = RotateLeft(values[0], values[0]);
		values[2] = RotateLeft(key4, values[1]);
		values[3] = RotateLeft(values[2], values[2]);
		values[4] = RotateLeft(key3, values[3]);
		values[5] = RotateLeft(values[4], values[4]);
		values[6] = RotateLeft(values[5], values[5]);
		values[7] = RotateLeft(values[6], values[6]);
		MemoryStream memoryStream = new MemoryStream(64);
		for (int i = 0; i < 8; i++)
		{
			EndianHelper.WriteUInt64LittleEndian(memoryStream, values[i]);
		}
		key1 = Crc64Base.Forward.ComputeChecksum(memoryStream.GetBuffer(), 0u, 64u, ~key4);
	}

	private void ComputeKey2()
	{
		ulong[] values = new ulong[8];
		values[0] = RotateLeft(key3, key4);
		values[1] = RotateLeft(key1, values[0]);
		values[2] = RotateLeft(key4, values[1]);
		values[3] = RotateLeft(key1, values[2]);
		values[4] = RotateLeft(key3, values[3]);
		values[5] = RotateLeft(key1, values[4]);
		values[6] = RotateLeft(key4, values[5]);
		values[7] = RotateLeft(values[6], values[6]);
		MemoryStream memoryStream = new MemoryStream(64);
		for (int i = 0; i < 8; i++)
		{
			EndianHelper.WriteUInt64LittleEndian(memoryStream, values[i]);
		}
		// Unlike key1, this uses the reflected CRC-64 and seeds it with the complement of key3.
		key2 = Crc64Base.Reflected.ComputeChecksum(memoryStream.GetBuffer(), 0u, 64u, ~key3);
	}

	/// <summary>
	/// Only the low five bits of count are used, so the shift is 0 to 31. Count 33 on
	/// 0x8000000000000001 shifts by 1 and gives 0x3.
	/// </summary>
	public static ulong RotateLeft(ulong value, ulong count)
	{
		int shift = (int)(count & 0x1F);
		if (shift != 0)
		{
			value = (value << shift) | (value >> 64 - shift);
		}
		return value;
	}
}
