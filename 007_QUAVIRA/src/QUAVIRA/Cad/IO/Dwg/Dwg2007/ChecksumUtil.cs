/*
 * Rounds sizes up to 32-byte boundaries and computes an Adler-32-style checksum whose starting
 * sums come from a seed mixed with the data length. ComputeBufferLength reads the message length
 * of ReedSolomonCodec.PrimaryCodec, so its result depends on how that static codec is built.
 */
namespace QUAVIRA.Cad.IO.Dwg.Dwg2007;

internal static class ChecksumUtil
{
	public const int ByteBits = 8;

	public const int PageAlignment = 32;

	public const int ByteMask = 255;

	/// <summary>
	/// This is the number of bytes needed to reach the next multiple of 32. Size 40 gives 31 - 71 %
	/// 32 = 24, and an aligned size such as 0 or 32 gives 0.
	/// </summary>
	public static ulong GetAlignmentPadding(ulong size)
	{
		return 31 - (size + 32 - 1) % 32;
	}

	public static ulong AlignUp32(ulong size)
	{
		return (ulong)((long)(size + 32 - 1) & -32L);
	}

	/// <summary>
	/// Rounds the size to 8, doubles it and counts whole 239-byte primary messages at 255 bytes
	/// each. It then applies a 1024-byte floor or else 32-byte alignment. Size 1000 gives 2000,
	/// then 9 messages, then 2295, aligned to 2304.
	/// </summary>
	public static ulong ComputeBufferLength(ulong size)
	{
		ulong alignedSize = (ulong)((long)(size + 8 - 1) & -8L);
		uint messageLength = ReedSolomonCodec.PrimaryCodec.MessageLength;
		ulong length = (alignedSize * 2 + messageLength - 1) / messageLength * 255;
		if (length < 1024)
		{
			length = 1024uL;
		}
		else
		{
			length = AlignUp32(length);
		}
		return length;
	}

	public unsafe static uint ComputeAdler32(ulong seed, byte[] data, uint offset, uint length)
	{
		// The low 16 bits of the mixed seed start sum1 and the next 16 bits start sum2, so the
		// same bytes with another seed or length give another result.
		seed = (seed + length) * 214013 + 2531011;
		uint sum1 = (uint)(seed & 0xFFFF);
		uint sum2 = (uint)((seed >> 16) & 0xFFFF);
		fixed (byte* start = data)
		{
			byte* p = start + offset;
			int blockLength;
			while (length != 0)
			{
				// At most 5552 bytes are summed before the modulo-65521 reduction, which keeps
				// sum2 from overflowing 32 bits.
				blockLength = (int)System.Math.Min(5552u, length);
				length -= (uint)blockLength;
				int groupCount = blockLength >> 3;
				while (groupCount-- > 0)
				{
					// Each 8-byte group is fed as pairs at offsets 6, 4, 2 and 0, and the tail
					// cases keep their own fixed order. Since sum2 depends on byte order,
					// reordering these calls changes every checksum.
					AddTwoBytes(p + 6, ref sum1, ref sum2);
					AddTwoBytes(p + 4, ref sum1, ref sum2);
					AddTwoBytes(p + 2, ref sum1, ref sum2);
					AddTwoBytes(p, ref sum1, ref sum2);
					p += 8;
				}
				blockLength &= 7;
				if (blockLength > 0)
				{
					switch (blockLength)
					{
					case 1:
						AddByte(p, ref sum1, ref sum2);
						break;
					case 2:
						AddTwoBytes(p, ref sum1, ref sum2);
						break;
					case 3:
						AddTwoBytes(p, ref sum1, ref sum2);
						AddByte(p + 2, ref sum1, ref sum2);
						break;
					case 4:
						AddTwoBytes(p + 2, ref sum1, ref sum2);
						AddTwoBytes(p, ref sum1, ref sum2);
						break;
					case 5:
						AddTwoBytes(p + 2, ref sum1, ref sum2);
						AddTwoBytes(p, ref sum1, ref sum2);
						AddByte(p + 4, ref sum1, ref sum2);
						break;
					case 6:
						AddTwoBytes(p + 2, ref sum1, ref sum2);
						AddTwoBytes(p, ref sum1, ref sum2);
						AddTwoBytes(p + 4, ref sum1, ref sum2);
						break;
					case 7:
						AddTwoBytes(p + 2, ref sum1, ref sum2);
						AddTwoBytes(p, ref sum1, ref sum2);
						AddTwoBytes(p + 4, ref sum1, ref sum2);
						AddByte(p + 6, ref sum1, ref sum2);
						break;
					}
					p += blockLength;
				}
				sum1 %= 65521;
				sum2 %= 65521;
			}
		}
		// With length 0 the loop never runs, so the result is built from the unreduced seeded
		// sums.
		return (sum2 << 16) | (sum1 & 0xFFFF);
	}

	private unsafe static void AddByte(byte* p, ref uint sum1, ref uint sum2)
	{
		sum1 += *p;
		sum2 += sum1;
	}

	private unsafe static void AddTwoBytes(byte* p, ref uint sum1, ref uint sum2)
	{
		sum1 += *p;
		sum2 += sum1;
		sum1 += p[1];
		sum2 += sum1;
	}
}
