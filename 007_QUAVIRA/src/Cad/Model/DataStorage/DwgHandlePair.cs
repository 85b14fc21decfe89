/*
 * Holds an offset and a size as two unsigned 32-bit values, read and written offset first, so each
 * pair takes eight bytes in the stream.
 */
using QUAVIRA.Cad.IO.Dwg;
using QUAVIRA.Diagnostics;

namespace QUAVIRA.Cad.Model.DataStorage;

internal class DwgHandlePair : IDumpable
{
	private uint offset;

	private uint size;

	public uint Offset
	{
		get
		{
			return offset;
		}
		set
		{
			offset = value;
		}
	}

	public uint Size
	{
		get
		{
			return size;
		}
		set
		{
			size = value;
		}
	}

	/// <summary>
	/// ReadFrom and WriteTo must keep the same field order, or a round trip would swap offset and
	/// size.
	/// </summary>
	internal void ReadFrom(DwgBinaryStream stream)
	{
		offset = stream.ReadUInt32();
		size = stream.ReadUInt32();
	}

	internal void WriteTo(DwgBinaryStream stream)
	{
		stream.WriteUInt32(offset);
		stream.WriteUInt32(size);
	}

	public void Dump(DumpWriter dumpWriter)
	{
		dumpWriter.WriteField(StringLookup.GetString(41983), offset);
		dumpWriter.WriteField(StringLookup.GetString(41958), size);
	}
}
