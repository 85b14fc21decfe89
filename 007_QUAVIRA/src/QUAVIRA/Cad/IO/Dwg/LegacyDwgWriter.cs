/*
 * Base writer for older versions: vectors and thickness are always written in full, and strings
 * carry a byte count that includes a terminating zero. Colors are reduced to a single bit-short
 * index. Entity colors take the same index path, so transparency and the flag argument are not
 * written. DefaultFlagWriter and EntityColorWriter override these members for newer layouts.
 */
using System;
using System.IO;
using System.Text;

using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Cad.Model.Text;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.IO.Dwg
{
	/// <summary>
	/// A writer for the data of the older file versions.
	/// </summary>
	internal class LegacyDwgWriter : DwgWriterBase
	{
		public LegacyDwgWriter(Stream stream, Encoding encoding, DxfVersion version, Action<DxfObject> objectWrittenEventHandler) : base(stream, encoding, version, objectWrittenEventHandler)
		{
		}

		public override void WriteVector3D(Vector3D t)
		{
			WriteBitVector3D(t);
		}

		public override void WriteVector3DDefault(Vector3D vector)
		{
			WriteBitVector3D(vector);
		}

		public override void WriteBitThickness(double value)
		{
			WriteBitDouble(value);
		}

		public override void WriteString(string text)
		{
			if (tracer != null)
			{
				tracer.BeginEntry(DwgTraceKind.TextString, text);
			}
			if (string.IsNullOrEmpty(text))
			{
				// Null and empty both become length 0 with no bytes following, so a reader cannot
				// tell them apart.
				WriteBitShort(0);
			}
			else
			{
				byte[] textBytes = Encoding.GetBytes(text);
				// Length includes the terminating '\0'.
				WriteBitShort((short)(textBytes.Length + 1));
				WriteBytes(textBytes);
				// Terminating '\0'.
				WriteByte((byte)0);
			}
			if (tracer != null)
			{
				tracer.EndEntry();
			}
		}
		
		public override void WriteUnicodeString(string text)
		{
			if (tracer != null)
			{
				tracer.BeginEntry(DwgTraceKind.VariableTextString, text);
			}
			if (string.IsNullOrEmpty(text))
			{
				// Even empty text writes its zero length and the low byte of CodePageIndex.
				WriteRawShort(0);
				WriteByte((byte)(CodePageIndex & (int)byte.MaxValue));
			}
			else
			{
				// Text over short.MaxValue characters is rejected before encoding.
				if (text.Length > short.MaxValue)
				{
					throw new ArgumentOutOfRangeException(StringLookup.GetString(66123));
				}
				byte[] textBytes = Encoding.GetBytes(text);
				// Unlike WriteString, the length is a raw short of encoded bytes with no
				// terminator, and the code page byte comes before the text.
				WriteRawShort((short)textBytes.Length);
				WriteByte((byte)(CodePageIndex & (int)byte.MaxValue));
				WriteBytes(textBytes, 0, textBytes.Length);
			}
			if (tracer != null)
			{
				tracer.EndEntry();
			}
		}

		public override void WriteColor(Color color)
		{
			if (tracer != null)
			{
				tracer.BeginEntry(DwgTraceKind.ColorWideBySwitchOff, color);
			}
			switch (color.ColorType)
			{
				case ColorType.ByLayer:
					WriteBitShort((short)256);
					break;
				case ColorType.ByBlock:
					WriteBitShort((short)0);
					break;
				case ColorType.ByColorIndex:
					WriteBitShort((short)color.ColorIndex);
					break;
				default:
					// Colors outside the three simple kinds are mapped to the closest classic
					// indexed color, so the exact color is lost.
					short colorIndex = DxfIndexedColorSet.GetColorIndex(color.ToArgbColor(DxfIndexedColorSet.AcadClassicIndexedColors));
					WriteBitShort(colorIndex);
					break;
			}
			if (tracer != null)
			{
				tracer.EndEntry();
			}
		}

		public override void WriteEntityColor(EntityColor color, Transparency transparency, bool writeFlags)
		{
			// Converts to a plain Color, so transparency and writeFlags are dropped.
			this.WriteColor(Color.CreateFrom(color));
		}
	}
}
