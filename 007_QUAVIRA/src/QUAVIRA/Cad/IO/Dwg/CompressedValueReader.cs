/*
 * Decodes compact variable-length integers from a bit stream: a short whose width is picked by a
 * two-bit code, a little-endian long whose byte count comes from three bits, and an offset
 * assembled from 15-bit words stored backwards before an end position.
 */
using System;
using System.IO;
using QUAVIRA.Cad.IO;

namespace QUAVIRA.Cad.IO.Dwg
{
	internal class CompressedValueReader : UnicodeTextReader
	{
		public CompressedValueReader(DwgReader reader, Stream stream)
			: base(reader, stream)
		{
		}

		public override short ReadModalShort()
		{
			byte code = ReadBitPair();
			short result = 0;
			switch (code)
			{
			case 0:
				result = ReadRawByte();
				break;
			case 1:
				// Code 1 adds 496 to a single byte, so byte 4 yields 500.
				result = (short)(496 + ReadRawByte());
				break;
			case 2:
				result = ReadRawShort();
				break;
			case 3:
				result = ReadRawShort();
				break;
			}
			return result;
		}

		public override long ReadCompressedLong()
		{
			ulong num = 0uL;
			byte byteCount = ReadByteCount();
			for (int i = 0; i < (int)byteCount; i++)
			{
				ulong value = (ulong)ReadRawByte();
				// Byte i lands at bit 8*i, so bytes 0x34 then 0x12 give 0x1234.
				num += value << (i << 3);
			}
			return (long)num;
		}

		private byte ReadByteCount()
		{
			byte b = 0;
			if (ReadBit())
			{
				b = 1;
			}
			b = (byte)(b << 1);
			if (ReadBit())
			{
				b = (byte)(b | 1u);
			}
			b = (byte)(b << 1);
			if (ReadBit())
			{
				b = (byte)(b | 1u);
			}
			return b;
		}

		protected override void ReadExtendedOffset(long endPosition, out long position, out long offset)
		{
			position = endPosition - 16;
			SetPosition(position);
			offset = ReadRawShort();
			if ((offset & 32768) != 0)
			{
				position -= 16;
				SetPosition(position);
				offset &= 32767;
				int word1 = ReadRawShort();
				offset += (word1 & 32767) << 15;
				if ((word1 & 32768) != 0)
				{
					position -= 16;
					SetPosition(position);
					int word2 = ReadRawShort();
					offset += (word2 & 32767L) << 30;
					if ((word2 & 32768) != 0)
					{
						position -= 16;
						SetPosition(position);
						int word3 = ReadRawShort();
						offset += (word3 & 32767L) << 45;
						if ((word3 & 32768) != 0)
						{
							throw new Exception(StringLookup.GetString(75366));
						}
					}
				}
			}
		}
	}
}
