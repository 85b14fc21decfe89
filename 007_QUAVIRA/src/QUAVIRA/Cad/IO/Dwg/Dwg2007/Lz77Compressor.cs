/*
 * Compresses a byte range into an LZ77-style stream of literal runs and back-reference copy
 * operations. CompressRange pins the input and walks it with a pointer. At each position it asks
 * FindMatch for an earlier occurrence, using a hash table of four-slot buckets that hold pointers
 * to earlier positions; CheckMatch verifies and extends each candidate. Pending literals are
 * written with WriteLiteralLength and WriteLiterals before each copy, and WriteCopyOperation
 * encodes the match. Every byte passes through EmitByte, which holds back the last byte so a short
 * literal count can later be OR-ed into it. All state lives in fields, so one instance runs one
 * compression at a time.
 */
using System;
using System.IO;
namespace QUAVIRA.Cad.IO.Dwg.Dwg2007
{
	internal class Lz77Compressor
	{
		public unsafe void Compress(byte[] data, Stream output)
		{
			this.CompressRange(data, 0, data.Length, output);
		}

		public unsafe void CompressRange(byte[] data, int offset, int count, Stream output)
		{
			this.data = data;
			this.output = output;
			this.isFirstByte = true;
			// Pointers left from an earlier call point into an array that is no longer pinned, so
			// the table is cleared before any lookup.
			Array.Clear(this.hashTable, 0, this.hashTable.Length);
			fixed (byte* ptr = data)
			{
				this.start = ptr + offset;
				this.end = this.start + count;
				this.current = this.start;
				// The first byte is always a literal: its position seeds the table, and the loop
				// starts one byte later with a pending literal count of 1.
				uint hash = Lz77Compressor.Hash(this.current);
				this.hashTable[(int)hash] = this.current;
				uint literalCount = 1U;
				this.current++;
				// Hash and CheckMatch read three bytes at current, so matching stops once fewer
				// than three bytes remain.
				while (this.current <= this.end - 3)
				{
					long matchOffset;
					long matchLength;
					if (this.FindMatch(out matchOffset, out matchLength))
					{
						if (literalCount > 0U)
						{
							this.WriteLiteralLength(literalCount);
							// The pending literals are the bytes directly before current, and they
							// must be written before the copy that follows them.
							this.WriteLiterals(this.current - literalCount, literalCount);
						}
						this.WriteCopyOperation((uint)matchOffset, (uint)matchLength, literalCount);
						// Positions covered by the match are skipped without being added to the
						// hash table.
						this.current = this.current + matchLength;
						literalCount = 0U;
					}
					else
					{
						this.current++;
						literalCount += 1U;
					}
				}
				// The bytes left after the loop, at most two, join the pending literal run.
				literalCount += (uint)(this.end - this.current);
				if (literalCount > 0U)
				{
					this.WriteLiteralLength(literalCount);
					this.WriteLiterals(this.end - literalCount, literalCount);
				}
				// This writes the byte still held by EmitByte; without this call the last output
				// byte would be lost.
				this.FlushPendingByte();
			}
		}

		/// <summary>
		/// Probes the four slots of the bucket in order and stops at an empty slot, or once
		/// CheckMatch reports a match longer than 15 bytes. offset and length keep the best match
		/// seen.
		/// </summary>
		private unsafe bool FindMatch(out long offset, out long length)
		{
			offset = 0L;
			length = 0L;
			uint hash = Lz77Compressor.Hash(this.current);
			int i;
			for (i = 0; i < 4; i++)
			{
				byte* candidate = this.hashTable[(long)((ulong)hash) + (long)i];
				if (candidate == null || this.CheckMatch(candidate, ref offset, ref length))
				{
					break;
				}
			}
			// With no match and a free slot, the position fills that slot. Otherwise the bucket
			// shifts down, dropping the entry in slot 3, and the position goes into slot 0, so the
			// slots run from newest to oldest.
			if (length == 0L && i < 4)
			{
				this.hashTable[(long)((ulong)hash) + (long)i] = this.current;
			}
			else
			{
				this.hashTable[(int)hash + 3] = this.hashTable[(int)hash + 2];
				this.hashTable[(int)hash + 2] = this.hashTable[(int)hash + 1];
				this.hashTable[(int)hash + 1] = this.hashTable[(int)hash];
				this.hashTable[(int)hash] = this.current;
			}
			return length != 0L;
		}

		/// <summary>
		/// The hash keeps only 17 bits, so different three-byte sequences can share a bucket; this
		/// is why the first three bytes are compared again here.
		/// </summary>
		private unsafe bool CheckMatch(byte* candidate, ref long offset, ref long length)
		{
			bool result = false;
			if (candidate[2] == this.current[2] && *candidate == *this.current && candidate[1] == this.current[1])
			{
				long distance = (long)(this.current - candidate);
				// Distances over 65535 are rejected, and distances over 8192 also need a fourth
				// matching byte. The check current + 3 < end guards that fourth read.
				if (distance <= 65535L && (distance <= 8192L || (this.current + 3 < this.end && candidate[3] == this.current[3])))
				{
					byte* ptr = this.current + 3;
					byte* limit;
					// Match length is capped at 65791 bytes in total and never runs
					// past the end of the input.
					if (ptr + 65788 > this.end)
					{
						limit = this.end;
					}
					else
					{
						limit = ptr + 65788;
					}
					// Each byte is compared with the one distance bytes back, so a match may
					// overlap the bytes being matched; a run of identical bytes matches at
					// distance 1 for its whole remaining length.
					while (ptr < limit && *ptr == ptr[-distance])
					{
						ptr++;
					}
					long matchLength = (long)(ptr - this.current);
					// Only a strictly longer match replaces the recorded one, so earlier slots win
					// ties; a result of true only tells FindMatch to stop probing.
					if (matchLength > length)
					{
						length = matchLength;
						offset = distance;
						if (length > 15L)
						{
							result = true;
						}
					}
				}
			}
			return result;
		}

		private void WriteLiteralLength(uint count)
		{
			// A zero count is rejected with ArgumentException.
			if (count <= 0U)
			{
				throw new ArgumentException();
			}
			// Counts 1 to 7 get no byte of their own. They are OR-ed into the low bits of the byte
			// EmitByte is holding, which is the last byte of the preceding copy operation; every
			// copy encoding below leaves those three bits clear.
			if (count <= 7U)
			{
				// If nothing has reached the output stream yet, the bytes 32, 0, 0, 0 are emitted
				// first, and the count lands in the last of them. Reading output.Length requires a
				// stream that supports Length.
				if (this.output.Length == 0L)
				{
					this.EmitByte(32);
					this.EmitByte(0);
					this.EmitByte(0);
					this.EmitByte(0);
				}
				this.pendingByte |= (byte)count;
				return;
			}
			// Counts 8 to 22 become a single byte from 0 to 14.
			if (count <= 22U)
			{
				this.EmitByte((byte)(count - 8U));
				return;
			}
			// Counts 23 to 277 become 15 followed by count - 23, which runs from 0 to 254.
			if (count < 278U)
			{
				this.EmitByte(15);
				this.EmitByte((byte)(count - 23U));
				return;
			}
			// Larger counts write 15 and 255, then count - 278 as a pair of 255 bytes per 65535,
			// then a 16-bit little-endian remainder; a count of 300 gives 15, 255, 22, 0.
			this.EmitByte(15);
			this.EmitByte(byte.MaxValue);
			uint remaining = count - 255U - 23U;
			while (remaining >= 65535U)
			{
				this.EmitByte(byte.MaxValue);
				this.EmitByte(byte.MaxValue);
				remaining -= 65535U;
			}
			this.EmitByte((byte)(remaining & 255U));
			this.EmitByte((byte)(remaining >> 8 & 255U));
		}

		private void WriteCopyOperation(uint offset, uint length, uint literalCount)
		{
			// The two-byte form at the end is used when length is under 15, or exactly 15 with
			// literals pending, and offset is at most 512. Anything else takes one of the longer
			// forms.
			if ((length >= 15U && (length != 15U || literalCount <= 0U)) || offset >= 513U)
			{
				if (length <= 18U && offset < 8193U)
				{
					// Three bytes: length - 3 with bit 4 set, the low 8 bits of offset - 1, then
					// bits 8 to 12 of offset - 1 in the upper five bits.
					this.EmitByte((byte)(length - 3U | 16U));
					this.EmitByte((byte)(offset - 1U & 255U));
					this.EmitByte((byte)(offset - 1U >> 5 & 248U));
				}
				else if (length <= 50U && offset < 4097U)
				{
					// With no pending literals, the high four bits of the first byte are set;
					// otherwise only the low four bits of length - 3 are kept.
					if (literalCount == 0U)
					{
						this.EmitByte((byte)(length - 3U | 240U));
					}
					else
					{
						this.EmitByte((byte)(length - 3U & 15U));
					}
					this.EmitByte((byte)(offset - 1U & 255U));
					// The last byte holds one length bit in bit 7 and bits 8 to 11 of offset - 1
					// in bits 3 to 6.
					this.EmitByte((byte)(length + 13U << 3 & 128U | offset - 1U >> 5 & 120U));
				}
				else if (length <= 255U)
				{
					// Four bytes: length bits 0 to 2 with 32, the full offset (not minus one) as
					// 16-bit little-endian, then length bits 3 to 7.
					this.EmitByte((byte)(length & 7U | 32U));
					this.EmitByte((byte)(offset & 255U));
					this.EmitByte((byte)(offset >> 8 & 255U));
					this.EmitByte((byte)(length & 248U));
				}
				else
				{
					// Five bytes for matches over 255: offset - 1 in 16 bits, then length - 256
					// spread over the last two bytes.
					this.EmitByte((byte)(length & 7U | 40U));
					this.EmitByte((byte)(offset - 1U & 255U));
					this.EmitByte((byte)(offset - 1U >> 8 & 255U));
					this.EmitByte((byte)(length - 256U >> 3));
					this.EmitByte((byte)(length - 256U >> 8 & 248U));
				}
				return;
			}
			// Two bytes: the length in the high nibble with bits 0 to 3 of offset - 1, then bits 4
			// to 8 of offset - 1 in the upper five bits. Length 5 with offset 20 gives 0x53, then
			// 0x08.
			this.EmitByte((byte)(length << 4 | offset - 1U & 15U));
			this.EmitByte((byte)(offset - 1U >> 1 & 248U));
		}

		private unsafe static uint Hash(byte* source)
		{
			// The three bytes are packed little-endian, the low 17 bits are kept, and the result
			// is multiplied by 4 to give a bucket's first slot. Bytes 0x41, 0x42, 0x43 give
			// 0x50904, and the highest slot reached is 524287.
			return ((uint)(*source | source[1] << 8 | source[2] << 16) & 131071U) << 2;
		}

		private unsafe void WriteLiterals(byte* source, uint count)
		{
			// Full 32-byte blocks go out first; the remaining 0 to 31 bytes use a fixed routine,
			// and a remainder of zero writes nothing.
			while (count >= 32U)
			{
				this.WriteLiteral32(source);
				count -= 32U;
				source += 32;
			}
			switch (count)
			{
			case 1U:
				this.WriteLiteral1(source);
				return;
			case 2U:
				this.WriteLiteral2(source);
				return;
			case 3U:
				this.WriteLiteral3(source);
				return;
			case 4U:
				this.WriteLiteral4(source);
				return;
			case 5U:
				this.WriteLiteral5(source);
				return;
			case 6U:
				this.WriteLiteral6(source);
				return;
			case 7U:
				this.WriteLiteral7(source);
				return;
			case 8U:
				this.WriteLiteral8(source);
				return;
			case 9U:
				this.WriteLiteral9(source);
				return;
			case 10U:
				this.WriteLiteral10(source);
				return;
			case 11U:
				this.WriteLiteral11(source);
				return;
			case 12U:
				this.WriteLiteral12(source);
				return;
			case 13U:
				this.WriteLiteral13(source);
				return;
			case 14U:
				this.WriteLiteral14(source);
				return;
			case 15U:
				this.WriteLiteral15(source);
				return;
			case 16U:
				this.WriteLiteral16(source);
				return;
			case 17U:
				this.WriteLiteral17(source);
				return;
			case 18U:
				this.WriteLiteral18(source);
				return;
			case 19U:
				this.WriteLiteral19(source);
				return;
			case 20U:
				this.WriteLiteral20(source);
				return;
			case 21U:
				this.WriteLiteral21(source);
				return;
			case 22U:
				this.WriteLiteral22(source);
				return;
			case 23U:
				this.WriteLiteral23(source);
				return;
			case 24U:
				this.WriteLiteral24(source);
				return;
			case 25U:
				this.WriteLiteral25(source);
				return;
			case 26U:
				this.WriteLiteral26(source);
				return;
			case 27U:
				this.WriteLiteral27(source);
				return;
			case 28U:
				this.WriteLiteral28(source);
				return;
			case 29U:
				this.WriteLiteral29(source);
				return;
			case 30U:
				this.WriteLiteral30(source);
				return;
			case 31U:
				this.WriteLiteral31(source);
				return;
			default:
				return;
			}
		}

		private unsafe void WriteLiteral1(byte* source)
		{
			this.EmitByte(*source);
		}

		/// <summary>
		/// Literal bytes are not emitted in source order. Each length has a fixed arrangement built
		/// from smaller pieces, which a reader must undo; two bytes go out as byte 1, then byte 0.
		/// </summary>
		private unsafe void WriteLiteral2(byte* source)
		{
			this.EmitByte(source[1]);
			this.EmitByte(*source);
		}

		private unsafe void WriteLiteral3(byte* source)
		{
			this.EmitByte(source[2]);
			this.EmitByte(source[1]);
			this.EmitByte(*source);
		}

		private unsafe void WriteLiteral4(byte* source)
		{
			this.EmitByte(*source);
			this.EmitByte(source[1]);
			this.EmitByte(source[2]);
			this.EmitByte(source[3]);
		}

		private unsafe void WriteLiteral5(byte* source)
		{
			// Five bytes go out as bytes 1 to 4 in order, then byte 0.
			this.WriteLiteral4(source + 1);
			this.WriteLiteral1(source);
		}

		private unsafe void WriteLiteral6(byte* source)
		{
			this.WriteLiteral1(source + 5);
			this.WriteLiteral4(source + 1);
			this.WriteLiteral1(source);
		}

		private unsafe void WriteLiteral7(byte* source)
		{
			this.WriteLiteral1(source + 6);
			this.WriteLiteral4(source + 2);
			this.WriteLiteral2(source);
		}

		private unsafe void WriteLiteral8(byte* source)
		{
			this.WriteLiteral4(source);
			this.WriteLiteral4(source + 4);
		}

		private unsafe void WriteLiteral9(byte* source)
		{
			this.WriteLiteral8(source + 1);
			this.WriteLiteral1(source);
		}

		private unsafe void WriteLiteral10(byte* source)
		{
			this.WriteLiteral1(source + 9);
			this.WriteLiteral8(source + 1);
			this.WriteLiteral1(source);
		}

		private unsafe void WriteLiteral11(byte* source)
		{
			this.WriteLiteral1(source + 10);
			this.WriteLiteral8(source + 2);
			this.WriteLiteral2(source);
		}

		private unsafe void WriteLiteral12(byte* source)
		{
			this.WriteLiteral8(source + 4);
			this.WriteLiteral4(source);
		}

		private unsafe void WriteLiteral13(byte* source)
		{
			this.WriteLiteral8(source + 5);
			this.WriteLiteral4(source + 1);
			this.WriteLiteral1(source);
		}

		private unsafe void WriteLiteral14(byte* source)
		{
			this.WriteLiteral1(source + 13);
			this.WriteLiteral8(source + 5);
			this.WriteLiteral4(source + 1);
			this.WriteLiteral1(source);
		}

		private unsafe void WriteLiteral15(byte* source)
		{
			this.WriteLiteral1(source + 14);
			this.WriteLiteral8(source + 6);
			this.WriteLiteral4(source + 2);
			this.WriteLiteral2(source);
		}

		private unsafe void WriteLiteral16(byte* source)
		{
			this.WriteLiteral8(source + 8);
			this.WriteLiteral8(source);
		}

		private unsafe void WriteLiteral17(byte* source)
		{
			this.WriteLiteral8(source + 9);
			this.WriteLiteral1(source + 8);
			this.WriteLiteral8(source);
		}

		private unsafe void WriteLiteral18(byte* source)
		{
			this.WriteLiteral1(source + 17);
			this.WriteLiteral16(source + 1);
			this.WriteLiteral1(source);
		}

		private unsafe void WriteLiteral19(byte* source)
		{
			this.WriteLiteral16(source + 3);
			this.WriteLiteral3(source);
		}

		private unsafe void WriteLiteral20(byte* source)
		{
			this.WriteLiteral8(source + 12);
			this.WriteLiteral8(source + 4);
			this.WriteLiteral4(source);
		}

		private unsafe void WriteLiteral21(byte* source)
		{
			this.WriteLiteral8(source + 13);
			this.WriteLiteral8(source + 5);
			this.WriteLiteral4(source + 1);
			this.WriteLiteral1(source);
		}

		private unsafe void WriteLiteral22(byte* source)
		{
			this.WriteLiteral8(source + 14);
			this.WriteLiteral8(source + 6);
			this.WriteLiteral4(source + 2);
			this.WriteLiteral2(source);
		}

		private unsafe void WriteLiteral23(byte* source)
		{
			this.WriteLiteral8(source + 15);
			this.WriteLiteral8(source + 7);
			this.WriteLiteral4(source + 3);
			this.WriteLiteral3(source);
		}

		private unsafe void WriteLiteral24(byte* source)
		{
			this.WriteLiteral16(source + 8);
			this.WriteLiteral8(source);
		}

		private unsafe void WriteLiteral25(byte* source)
		{
			this.WriteLiteral16(source + 9);
			this.WriteLiteral1(source + 8);
			this.WriteLiteral8(source);
		}

		private unsafe void WriteLiteral26(byte* source)
		{
			this.WriteLiteral16(source + 10);
			this.WriteLiteral1(source + 9);
			this.WriteLiteral8(source + 1);
			this.WriteLiteral1(source);
		}

		private unsafe void WriteLiteral27(byte* source)
		{
			this.WriteLiteral16(source + 11);
			this.WriteLiteral1(source + 10);
			this.WriteLiteral8(source + 2);
			this.WriteLiteral2(source);
		}

		private unsafe void WriteLiteral28(byte* source)
		{
			this.WriteLiteral8(source + 20);
			this.WriteLiteral8(source + 12);
			this.WriteLiteral8(source + 4);
			this.WriteLiteral4(source);
		}

		private unsafe void WriteLiteral29(byte* source)
		{
			this.WriteLiteral8(source + 21);
			this.WriteLiteral8(source + 13);
			this.WriteLiteral8(source + 5);
			this.WriteLiteral4(source + 1);
			this.WriteLiteral1(source);
		}

		private unsafe void WriteLiteral30(byte* source)
		{
			this.WriteLiteral8(source + 22);
			this.WriteLiteral8(source + 14);
			this.WriteLiteral8(source + 6);
			this.WriteLiteral4(source + 2);
			this.WriteLiteral2(source);
		}

		private unsafe void WriteLiteral31(byte* source)
		{
			this.WriteLiteral2(source + 29);
			this.WriteLiteral8(source + 21);
			this.WriteLiteral8(source + 13);
			this.WriteLiteral8(source + 5);
			this.WriteLiteral4(source + 1);
			this.WriteLiteral1(source);
		}

		private unsafe void WriteLiteral32(byte* source)
		{
			// A 32-byte block goes out as 4-byte groups taken from offsets 24, 28, 16, 20, 8, 12,
			// 0 and 4.
			this.WriteLiteral4(source + 24);
			this.WriteLiteral4(source + 28);
			this.WriteLiteral4(source + 16);
			this.WriteLiteral4(source + 20);
			this.WriteLiteral4(source + 8);
			this.WriteLiteral4(source + 12);
			this.WriteLiteral4(source);
			this.WriteLiteral4(source + 4);
		}

		private void EmitByte(byte value)
		{
			// Each call writes the previously held byte and keeps the new one, so
			// WriteLiteralLength can still OR a count into it; the first call after a flush writes
			// nothing.
			if (this.isFirstByte)
			{
				this.isFirstByte = false;
			}
			else
			{
				this.output.WriteByte(this.pendingByte);
			}
			this.pendingByte = value;
		}

		private void FlushPendingByte()
		{
			// Writes the held byte and resets isFirstByte, so the next compression starts with no
			// byte held.
			this.output.WriteByte(this.pendingByte);
			this.isFirstByte = true;
		}

		private byte[] data;

		private Stream output;

		/// <summary>
		/// 131072 buckets of four pointers, matching the range Hash produces.
		/// </summary>
		private unsafe byte*[] hashTable = new byte*[524288];

		private unsafe byte* start;

		/// <summary>
		/// current moves from start toward end; all three pointers refer into the pinned input and
		/// are meaningful only inside CompressRange.
		/// </summary>
		private unsafe byte* current;

		private unsafe byte* end;

		private bool isFirstByte;

		private byte pendingByte;
	}
}
