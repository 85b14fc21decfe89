/*
 * Produces pseudo-random 64-bit values and a 512-byte block from a 624-word table filled once from
 * a 64-bit seed. SetSeed fills the table, then GenerateBytes copies its first 128 words into Bytes
 * and leaves the read index at 128. NextUInt64 and EncodeFlags continue from that index.
 * EncodeFlags hides ten flag bits at fixed positions in a random value, and DecodeFlags reads them
 * back.
 */
using System;
using System.IO;

namespace QUAVIRA.Cad.IO.Dwg.Dwg2007;

internal class MersenneTwister
{
	private ulong initialSeed;

	private uint index;

	private uint[] state;

	private byte[] bytes;

	public ulong InitialSeed => initialSeed;

	public byte[] Bytes => bytes;

	public MersenneTwister()
	{
		// The seed is kept in InitialSeed, and passing it to the ulong constructor rebuilds the
		// same sequence.
		Random random = new Random();
		byte[] seedBytes = new byte[8];
		random.NextBytes(seedBytes);
		ulong seed = LittleEndianBitConverter.ToUInt64(seedBytes);
		SetSeed(seed);
	}

	public MersenneTwister(ulong seed)
	{
		SetSeed(seed);
	}

	public void SetSeed(ulong seed)
	{
		state = new uint[624];
		initialSeed = seed;
		index = 0u;
		// The first two words come from the low and high seed halves through x * 214013 + 2531011.
		// The rest use multiplier 1812433253 plus the index, continuing from the second word
		// before its byte swap.
		state[0] = (uint)seed * 214013u + 2531011u;
		state[1] = (uint)(seed >> 32) * 214013u + 2531011u;
		uint value = state[1];
		// Words are stored byte-swapped through ToBigEndianUInt32 and swapped back on every read.
		state[0] = EndianHelper.ToBigEndianUInt32(state[0]);
		state[1] = EndianHelper.ToBigEndianUInt32(state[1]);
		for (uint i = 2u; i < 624; i++)
		{
			value = ((value >> 30) ^ value) * 1812433253u + i;
			state[i] = EndianHelper.ToBigEndianUInt32(value);
		}
		GenerateBytes();
	}

	public ulong NextUInt64()
	{
		// The index advances by 2 before each read and stays even, so index + 1 is at most 623 and
		// 624 wraps to 0. After SetSeed, the first call reads words 130 and 131.
		index += 2u;
		WrapIndex();
		uint low = EndianHelper.FromBigEndianUInt32(state[index]);
		uint high = EndianHelper.FromBigEndianUInt32(state[index + 1]);
		return low | ((ulong)high << 32);
	}

	public ulong EncodeFlags(uint flags)
	{
		ulong value = NextUInt64();
		// The masks clear bits 5, 11, 17, 23 and 29 of the low half and bits 3, 9, 15, 21 and 27
		// of the high half. Each flag bit then sets one of those bits: flags 0x201 set low bit 5
		// and high bit 27. Flag bits above 0x200 are ignored.
		uint low = (uint)(value & 0xDF7DF7DFuL);
		uint high = (uint)(value >> 32) & 0xF7DF7DF7u;
		if ((flags & 0x200) != 0)
		{
			low |= 0x20;
		}
		if ((flags & 0x100) != 0)
		{
			low |= 0x800;
		}
		if ((flags & 0x80) != 0)
		{
			low |= 0x20000;
		}
		if ((flags & 0x40) != 0)
		{
			low |= 0x800000;
		}
		if ((flags & 0x20) != 0)
		{
			low |= 0x20000000;
		}
		if ((flags & 0x10) != 0)
		{
			high |= 8;
		}
		if ((flags & 8) != 0)
		{
			high |= 0x200;
		}
		if ((flags & 4) != 0)
		{
			high |= 0x8000;
		}
		if ((flags & 2) != 0)
		{
			high |= 0x200000;
		}
		if ((flags & 1) != 0)
		{
			high |= 0x8000000;
		}
		return low | ((ulong)high << 32);
	}

	public uint DecodeFlags(ulong value)
	{
		// This reverses EncodeFlags, so DecodeFlags(EncodeFlags(f)) equals f & 0x3FF.
		uint flags = 0u;
		uint high = (uint)(value >> 32);
		if (((uint)(value >> 32) & 0x8000000) != 0)
		{
			flags |= 1;
		}
		if ((high & 0x200000) != 0)
		{
			flags |= 2;
		}
		if ((high & 0x8000) != 0)
		{
			flags |= 4;
		}
		if ((high & 0x200) != 0)
		{
			flags |= 8;
		}
		if ((high & 8) != 0)
		{
			flags |= 0x10;
		}
		uint low = (uint)value;
		if (((uint)value & 0x20000000) != 0)
		{
			flags |= 0x20;
		}
		if ((low & 0x800000) != 0)
		{
			flags |= 0x40;
		}
		if ((low & 0x20000) != 0)
		{
			flags |= 0x80;
		}
		if ((low & 0x800) != 0)
		{
			flags |= 0x100;
		}
		if ((low & 0x20) != 0)
		{
			flags |= 0x200;
		}
		return flags;
	}

	private void GenerateBytes()
	{
		bytes = new byte[512];
		using MemoryStream memoryStream = new MemoryStream(bytes, writable: true);
		for (int i = 0; i < 128; i++)
		{
			WrapIndex();
			EndianHelper.WriteUInt32LittleEndian(memoryStream, state[index]);
			index++;
		}
	}

	private void WrapIndex()
	{
		if (index >= 624)
		{
			index = 0u;
		}
	}
}
