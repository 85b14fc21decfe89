/*
 * Reads entity colors, handing indexed colors to a supplied bit reader and unpacking a short whose
 * high-byte flags choose the color source and whether a transparency value follows.
 */
using System.IO;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;

namespace QUAVIRA.Cad.IO.Dwg
{
	internal class EntityColorReader : DwgFlaggedValueReader
	{
		public EntityColorReader(DwgReader reader, Stream stream)
			: base(reader, stream)
		{
		}

		public override Color ReadIndexedColor(DwgBitReader bitReader)
		{
			return ReadColor(bitReader);
		}

		public override void ReadEntityColorAndTransparency(out EntityColor color, out Transparency transparency, out bool isBookColor)
		{
			isBookColor = false;
			short num = ReadBitShort();
			// A zero short means ByBlock with by-layer transparency, and nothing further is read.
			if (num == 0)
			{
				color = EntityColor.ByBlock;
				transparency = Transparency.ByLayer;
			}
			else
			{
				// Flag 0x4000 is checked first, so when 0x4000 and 0x8000 are both set no color
				// long is read; with neither, the low 12 bits are the index.
				ushort flags = (ushort)((uint)num & 0xFF00u);
				if ((flags & 0x4000) != 0)
				{
					color = EntityColors.ByBlock;
					isBookColor = true;
				}
				else if ((flags & 0x8000) != 0)
				{
					int colorData = ReadBitLong();
					color = EntityColor.CreateFromData((uint)colorData);
				}
				else
				{
					color = DxfIndexedColorSet.GetEntityColor((short)((uint)num & 0xFFFu));
				}
				// Flag 0x2000 means a transparency long comes after any color long.
				if ((flags & 0x2000) != 0)
				{
					transparency = new Transparency((uint)ReadBitLong());
				}
				else
				{
					transparency = Transparency.ByLayer;
				}
			}
		}
	}
}
