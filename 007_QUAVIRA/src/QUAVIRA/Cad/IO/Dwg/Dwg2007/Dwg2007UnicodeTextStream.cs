/*
 * Reads and writes UTF-16 little-endian text through DwgBinaryStream, which is always constructed
 * with Encoding.Unicode. The 16-bit prefix counts characters including a two-byte zero terminator,
 * while the 32-bit prefix counts bytes with no terminator, so each read must be paired with its
 * matching write.
 */
using System;
using System.IO;
using System.Text;
namespace QUAVIRA.Cad.IO.Dwg.Dwg2007
{
	internal class Dwg2007UnicodeTextStream : DwgBinaryStream
	{
		public Dwg2007UnicodeTextStream(Stream stream, Encoding encoding) : base(stream, Encoding.Unicode)
		{
		}

		public override string ReadInt16PrefixedText()
		{
			// The prefix counts characters including the terminator, and shifting left by one
			// turns it into bytes. A prefix of 3 reads 6 bytes and decodes the first 4 as two
			// characters, dropping the terminator.
			int num = this.ReadInt16() << 1;
			string result;
			if (num > 0)
			{
				byte[] array = this.ReadBytes(num);
				result = Encoding.Unicode.GetString(array, 0, num - 2);
			}
			else
			{
				result = string.Empty;
			}
			return result;
		}

		/// <summary>
		/// Here the 32-bit prefix is a byte count with no terminator, matching WriteInt32PrefixedString.
		/// </summary>
		public override string ReadInt32PrefixedString()
		{
			int num = this.ReadInt32();
			string result;
			if (num > 0)
			{
				byte[] array = this.ReadBytes(num);
				result = Encoding.Unicode.GetString(array, 0, num);
			}
			else
			{
				result = string.Empty;
			}
			return result;
		}

		public override string ReadFixedText(int byteCount)
		{
			string result;
			if (byteCount == 0)
			{
				result = string.Empty;
			}
			else
			{
				// byteCount includes the two-byte terminator, which is read but not decoded.
				result = Encoding.Unicode.GetString(this.ReadBytes(byteCount), 0, byteCount - 2);
			}
			return result;
		}

		public override void WriteInt16PrefixedString(string s)
		{
			// The prefix written is Length + 1, so 32766 is the largest length whose prefix still
			// fits in a short.
			if (s.Length > 32766)
			{
				throw new ArgumentException(string.Format("{0}{1}{2}{3}{4}{5}{6}", new object[]
				{
					"Length of string is ",
					s.Length,
					". The string ('",
					s,
					"') can not have stored using this stream. Maximum number of characters is ",
					32766,
					"."
				}));
			}
			this.WriteInt16((short)(s.Length + 1));
			byte[] bytes = Encoding.Unicode.GetBytes(s);
			base.BaseStream.Write(bytes, 0, bytes.Length);
			base.BaseStream.WriteByte(0);
			base.BaseStream.WriteByte(0);
		}

		public override void WriteInt32PrefixedString(string s)
		{
			// Encoding.Unicode gives two bytes per UTF-16 code unit, so Length << 1 equals the
			// encoded byte count.
			this.WriteInt32(s.Length << 1);
			byte[] bytes = Encoding.Unicode.GetBytes(s);
			base.BaseStream.Write(bytes, 0, bytes.Length);
		}
	}
}
