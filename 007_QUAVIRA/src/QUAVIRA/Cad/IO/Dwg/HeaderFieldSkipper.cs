using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Objects;

namespace QUAVIRA.Cad.IO.Dwg
{
	/// <summary>
	/// Skips the fields at the start of the header.
	/// </summary>
	internal class HeaderFieldSkipper
	{
		/// <summary>
		/// Reads past the header fields.
		/// </summary>
		/// <param name="stream"></param>
		/// <param name="version"></param>
		public static void SkipHeaderFields(DwgBinaryStream stream, DxfVersion version)
		{
			// Fields are read in the same order DwgFileHeaderWriter writes them, and their values
			// are discarded. Adding or dropping a read shifts every later field.
			stream.ReadByte();
			stream.ReadByte();
			stream.ReadByte();
			short sectionDataSize = stream.ReadInt16();
			// A version code above 31 means the maintenance version is 32-bit, otherwise 16-bit.
			// The same rule applies to the two repeated version blocks below.
			if (sectionDataSize > 31)
				stream.ReadInt32();
			else
				stream.ReadInt16();
			stream.ReadInt32();
			stream.ReadInt32();
			stream.ReadInt16();
			stream.ReadInt16();
			stream.ReadInt32();
			stream.ReadInt16();
			if (sectionDataSize > 31)
				stream.ReadInt32();
			else
				stream.ReadInt16();
			stream.ReadInt16();
			if (sectionDataSize > 31)
				stream.ReadInt32();
			else
				stream.ReadInt16();

			stream.ReadInt16();
			stream.ReadInt16();
			stream.ReadInt16();
			stream.ReadInt16();
			stream.ReadInt16();
			stream.ReadInt16();

			stream.ReadInt32();
			stream.ReadInt32();
			stream.ReadInt32();
			stream.ReadInt32();
			stream.ReadInt32();
			stream.ReadInt32();
			stream.ReadInt32();
			stream.ReadInt32();
			stream.ReadInt32();
			stream.ReadInt32();
			stream.ReadInt32();

			stream.ReadInt16();
			stream.ReadInt16();

			stream.ReadInt32();
			stream.ReadInt32();
			stream.ReadInt32();
			stream.ReadInt32();
			stream.ReadInt32();
			stream.ReadInt32();
			stream.ReadInt32();
			stream.ReadInt32();
		}
	}
}
