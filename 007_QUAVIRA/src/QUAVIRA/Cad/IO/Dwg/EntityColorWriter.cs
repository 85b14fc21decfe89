/*
 * Extends DefaultFlagWriter with an entity color encoding that packs flags into one bit short. Bit
 * 0x2000 marks a transparency value that follows, 0xC000 marks written flags, and 0x0100 is
 * by-layer. Low bits hold a color index, and 0x8000 plus a nearest index precedes a full color
 * written as a bit long. Plain colors go through WriteCmColor, and strings carry a byte count with
 * no terminator.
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
using QUAVIRA.Cad.IO;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.IO.Dwg
{
	/// <summary>
	/// A writer that encodes entity colors together with their transparency.
	/// </summary>
	internal class EntityColorWriter : DefaultFlagWriter
	{
		public EntityColorWriter(Stream stream, Encoding encoding, DxfVersion version, Action<DxfObject> objectWrittenEventHandler) : base(stream, encoding, version, objectWrittenEventHandler)
		{
		}

		public override void WriteString(string text)
		{
			if (tracer != null)
			{
				tracer.BeginEntry(DwgTraceKind.TextString, text);
			}
			if (string.IsNullOrEmpty(text))
			{
				WriteBitShort(0);
			}
			else
			{
				// The length written is the encoded byte count, so a multi-byte character counts
				// more than once.
				byte[] textBytes = Encoding.GetBytes(text);
				// Length excludes the final null character.
				WriteBitShort((short)textBytes.Length);
				WriteBytes(textBytes);
			}
			if (tracer != null)
			{
				tracer.EndEntry();
			}
		}

		public override void WriteColor(Color color)
		{
			this.WriteColor(this, color);
		}

		/// <summary>
		/// Writes a color object to the given writer.
		/// </summary>
		/// <param name="writer"></param>
		/// <param name="color"></param>
		public override void WriteColor(DwgBitWriter writer, Color color)
		{
			this.WriteCmColor(writer, color);
		}

		public override void WriteEntityColor(EntityColor color, Transparency transparency, bool writeFlags)
		{
			if (tracer != null)
			{
				tracer.BeginEntry(DwgTraceKind.Entity, new EntityColorInfo(color, transparency, writeFlags));
			}

			// Any transparency other than ByLayer is written as a bit long after the color.
			bool hasTransparency = transparency.TransparencyType != TransparencyType.ByLayer;
			// This is the shortest form: a single zero bit short with nothing after it.
			if (color == EntityColor.ByBlock && !writeFlags && !hasTransparency)
			{
				WriteBitShort((short)0);
			}
			else
			{
				ushort mc = 0;
				if (hasTransparency)
				{
					mc |= 0x2000;
				}
				if (writeFlags)
				{
					// With flags the color itself is not encoded; the short is 0xC000, or 0xE000
					// with transparency.
					mc |= 0xc000;
					// The ushort-to-short cast keeps the bit pattern, so 0xC000 goes out as a
					// negative short.
					WriteBitShort((short)mc);
				}
				else if (color == EntityColor.ByLayer)
				{
					mc |= 0x0100;
					WriteBitShort((short)mc);
				}
				else if (color.ColorType == ColorType.ByColorIndex)
				{
					mc |= (ushort)color.ColorIndex;
					WriteBitShort((short)mc);
				}
				else
				{
					int approximationErrorSq;
					int approx = DxfIndexedColorSet.GetColorIndex(color.ToArgbColor(), out approximationErrorSq);
					// A true color writes an approximate index plus its exact data; with
					// transparency the short becomes 0xA000 or'd with that index.
					mc |= (ushort)(0x8000 | approx);
					WriteBitShort((short)mc);
					WriteBitLong((int)color.Data);
				}

				if (hasTransparency)
				{
					WriteBitLong((int)transparency.Data);
				}
			}
			if (tracer != null)
			{
				tracer.EndEntry();
			}
		}
	}
}
