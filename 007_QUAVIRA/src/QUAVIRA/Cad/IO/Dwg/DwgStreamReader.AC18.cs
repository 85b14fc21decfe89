using System;
using System.IO;
using System.Text;

using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;

namespace QUAVIRA.Cad.IO.Dwg
{
	/// <summary>
	/// Reader to read numbers, texts, ... from DWG streams.
	/// </summary>
	internal class DwgValueReader : DwgPrimitiveReader
	{

        #region Construction

        public DwgValueReader(DwgReader reader, Stream stream)
			: base(reader, stream)
		{
		}

		#endregion

		#region Implement abstract methods of DwgPrimitiveReader

		/// <summary>
		/// Read a 3D point.
		/// </summary>
		public override QUAVIRA.Math.Vector3D ReadVector3D()
		{
			// Each coordinate is a bit-coded double, so the point takes a variable number of bits
			// rather than a fixed 24 bytes.
			return new QUAVIRA.Math.Vector3D( ReadBitDouble(), ReadBitDouble(), ReadBitDouble() );
		}

		/// <summary>
		/// Read a 3D normal.
		/// </summary>
		public override QUAVIRA.Math.Vector3D ReadNormal()
		{
			return ReadVector3D();
		}

		/// <summary>
		/// Read thickness.
		/// </summary>
		public override double ReadThickness()
		{
			return ReadBitDouble();
		}

		/// <summary>
		/// Read color.
		/// </summary>
		public override Color ReadIndexedColor(DwgBitReader stringReader)
		{
			short rawColorIndex = ReadBitShort();
			// A negative index is stored as its magnitude here, so -5 yields the same colour as 5.
			if (rawColorIndex < 0)
				rawColorIndex = (short)-rawColorIndex;
			return Color.CreateFromColorIndex(rawColorIndex);
		}

		/// <summary>
		/// Read color.
		/// </summary>
		public override Color ReadColor(DwgBitReader stringReader)
		{
			// The leading bit short is read only to advance the stream; its value is not used.
			ReadBitShort();
			Color color;
			int rgb = ReadBitLong();
			byte flags = ReadByte();
			string colorName = string.Empty;
			// Bit 1 means a colour name follows and bit 2 a book name; both come from the string
			// reader, not this stream.
			if ((flags & 1) == 1)
			{
				colorName = stringReader.ReadString();
			}
			string bookName = string.Empty;
			if ((flags & 2) == 2)
				bookName = stringReader.ReadString();
			// The top byte of the 32-bit value selects the colour kind, for example 0xc3000005
			// gives index 5 from the low 16 bits.
			switch ((byte)(rgb >> 24))
			{
				case 0xc0:
					color = Color.ByLayer;
					break;
				case 0xc1:
					color = Color.ByBlock;
					break;
				case 0xc2:
					color = Color.CreateFromData(
						(uint)rgb, bookName, colorName);
					break;
				case 0xc3:
					color = Color.CreateFromColorIndex((short)(rgb & 0xffff));
					break;
				default:					
					color = Color.CreateFromData((uint)rgb, bookName, colorName);
					break;
			}
			return color;
		}

		/// <summary>
		/// Read color.
		/// </summary>
		/// <param name="color">Returns the color.</param>
		/// <param name="transparency">Returns transparency.</param>
		/// <param name="flat">Always false.</param>
		public override void ReadEntityColorAndTransparency(out EntityColor color,
			out Transparency transparency, out bool flat)
		{
			flat = false;
			short indexedColor = ReadBitShort();
			transparency = Transparency.ByLayer;
			color = DxfIndexedColorSet.GetEntityColor(indexedColor);
		}

		/// <summary>
		/// Read text.
		/// </summary>
		public override string ReadString()
		{
 			// A length of zero or less yields an empty string without reading any bytes.
 			short length = ReadBitShort();
			string text;
			if (length > 0)
			{
				byte[] bytes = ReadBytes(length);
				// The text might be 0-terminated at length.
				if (bytes[length-1] == 0)
					text = TextEncoding.GetString(bytes, 0, length-1 );
				else
					text = TextEncoding.GetString(bytes, 0, length);
			}
			else
				text = string.Empty;
			return text;
		}

		/// <summary>
		/// Read text with its code page.
		/// </summary>
		public override string ReadCodePageString()
		{
			string text;
			// Unlike ReadString, the length here is a raw short and a code page byte follows, so
			// each string carries its own encoding.
			int length = ReadRawShort();
			int codePage = ReadByte();
			if (length == 0)
				text = string.Empty;
			else
			{
				byte[] bytes = ReadBytes(length);
				Encoding myEncoding = CodePageTable.GetEncoding(codePage);
				text = myEncoding.GetString(bytes, 0, bytes.Length);
			}
			return text;
		}

		#endregion
	}
}
