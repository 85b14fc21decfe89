/*
 * Reads UTF-16 strings whose length prefix counts characters, so twice that many bytes are taken.
 */
using System.IO;
using System.Text;
using QUAVIRA.Cad.IO;

namespace QUAVIRA.Cad.IO.Dwg
{
	internal class UnicodeTextReader : EntityColorReader
	{
		public UnicodeTextReader(DwgReader reader, Stream stream)
			: base(reader, stream)
		{
		}

		public override string ReadString()
		{
			string result;
			int length = ReadBitShort();
			// Zero or negative lengths give an empty string without reading bytes.
			if (length > 0)
			{
				var array = ReadBytes(length << 1);
				result = Encoding.Unicode.GetString(array, 0, array.Length);
			}
			else
			{
				result = string.Empty;
			}
			return result;
		}

		public override string ReadCodePageString()
		{
			string result;
			// This length is a raw short, not a bit short as in ReadString.
			int length = ReadRawShort();
			if (length == 0)
			{
				result = string.Empty;
			}
			else
			{
				byte[] array = ReadBytes(length << 1);
				result = Encoding.Unicode.GetString(array, 0, array.Length);
			}
			return result;
		}
	}
}
