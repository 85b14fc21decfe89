/*
 * Serializes a record whose layout depends on its flags and type code. It writes a 32-bit flags
 * value and a handle, then the type code unless the Untyped flag is set, with a custom code added
 * for code 14. A primary or secondary handle follows when the flags match, then a 16-bit count of
 * chunks, each DataSize bytes wide. DataSize comes from TypeSizes for standard codes and from the
 * custom code for code 14. The DXF methods carry only text, flags and type code, through group
 * codes 2, 91 and 280.
 */
using System;
using System.Collections.Generic;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Dwg;
using QUAVIRA.Diagnostics;

namespace QUAVIRA.Cad.Model.DataStorage;

internal class DwgRecord : IDumpable
{
	public const uint CustomTypeMarker = 14u;

	/// <summary>
	/// Chunk width in bytes, indexed by type code: for example, code 6 gives 8. Codes 0, 1, 13, 14
	/// and 15 map to zero, and code 14 gets its width from the custom code instead.
	/// </summary>
	private static readonly uint[] TypeSizes = new uint[16]
	{
		0u, 0u, 2u, 1u, 2u, 4u, 8u, 1u, 2u, 4u,
		8u, 4u, 8u, 0u, 0u, 0u
	};

	private AttributeKind flags;

	private uint handle;

	private uint typeCode;

	private uint customTypeCode;

	private uint dataSize;

	private uint primaryHandle;

	private uint secondaryHandle;

	private readonly List<byte[]> chunks = new List<byte[]>();

	private string text = string.Empty;

	public AttributeKind Flags
	{
		get
		{
			return flags;
		}
		set
		{
			flags = value;
		}
	}

	public uint Handle
	{
		get
		{
			return handle;
		}
		set
		{
			handle = value;
		}
	}

	public uint TypeCode
	{
		get
		{
			return typeCode;
		}
		set
		{
			typeCode = value;
			// Code 14 leaves DataSize alone so it can be set separately. Other codes reset it from
			// TypeSizes, and any code of 16 or more throws an index exception.
			if (typeCode != 14)
			{
				dataSize = TypeSizes[value];
			}
		}
	}

	public uint CustomTypeCode
	{
		get
		{
			return customTypeCode;
		}
		set
		{
			customTypeCode = value;
		}
	}

	public uint DataSize
	{
		get
		{
			return dataSize;
		}
		set
		{
			dataSize = value;
		}
	}

	public uint PrimaryHandle
	{
		get
		{
			return primaryHandle;
		}
		set
		{
			primaryHandle = value;
		}
	}

	public uint SecondaryHandle
	{
		get
		{
			return secondaryHandle;
		}
		set
		{
			secondaryHandle = value;
		}
	}

	public List<byte[]> Chunks => chunks;

	public string Text
	{
		get
		{
			return text;
		}
		set
		{
			text = value ?? string.Empty;
		}
	}

	public override string ToString()
	{
		return string.Format(StringLookup.GetString(41705), text, typeCode, chunks.Count);
	}

	internal void ReadFrom(DwgBinaryStream stream)
	{
		flags = (AttributeKind)stream.ReadInt32();
		handle = stream.ReadUInt32();
		// When the Untyped flag is set, no type code is read, and typeCode and dataSize keep their
		// current values.
		if ((flags & AttributeKind.Untyped) == 0)
		{
			typeCode = stream.ReadUInt32();
			if (typeCode == 14)
			{
				customTypeCode = stream.ReadUInt32();
				// For custom types the custom code is also the chunk width, so a custom code of 12
				// means 12-byte chunks.
				dataSize = customTypeCode;
			}
			else
			{
				if (typeCode >= TypeSizes.Length)
				{
					throw new Exception(StringLookup.GetString(41672));
				}
				dataSize = TypeSizes[typeCode];
			}
		}
		// This tests for equality, not for a bit: a handle is read only when flags is exactly
		// Primary or exactly Secondary, so combined flag values read neither.
		if (flags == AttributeKind.Primary)
		{
			primaryHandle = stream.ReadUInt32();
		}
		else if (flags == AttributeKind.Secondary)
		{
			secondaryHandle = stream.ReadUInt32();
		}
		// The count is read before the width is checked, so it is consumed even when no chunk
		// bytes follow.
		ushort chunkCount = stream.ReadUInt16();
		if (dataSize == 0)
		{
			// A zero width is accepted only for type codes 1, 13 and 15. In that case no chunk
			// data is read, whatever the count says.
			if (typeCode != 1 && typeCode != 13 && typeCode != 15)
			{
				throw new Exception(StringLookup.GetString(41672));
			}
		}
		else
		{
			chunks.Capacity = chunkCount;
			for (int i = 0; i < chunkCount; i++)
			{
				// Every chunk is dataSize bytes: type 5 with a count of 3 reads three 4-byte
				// chunks, 12 bytes in all.
				chunks.Add(stream.ReadBytes((int)dataSize));
			}
		}
	}

	internal void WriteTo(DwgBinaryStream stream)
	{
		stream.WriteInt32((int)flags);
		// The flags have already been written when this throws, so four bytes stay in the stream.
		if (handle == uint.MaxValue)
		{
			throw new Exception(StringLookup.GetString(41639));
		}
		stream.WriteUInt32(handle);
		if ((flags & AttributeKind.Untyped) == 0)
		{
			stream.WriteUInt32(typeCode);
			if (typeCode == 14)
			{
				stream.WriteUInt32(customTypeCode);
			}
		}
		if (flags == AttributeKind.Primary)
		{
			stream.WriteUInt32(primaryHandle);
		}
		else if (flags == AttributeKind.Secondary)
		{
			stream.WriteUInt32(secondaryHandle);
		}
		// Each chunk is written as exactly dataSize bytes from its start, whatever the array's
		// actual length.
		stream.WriteUInt16((ushort)chunks.Count);
		foreach (byte[] chunk in chunks)
		{
			stream.WriteBytes(chunk, 0, (int)dataSize);
		}
	}

	public void ReadFromDxf(DxfReader reader)
	{
		GroupValue group = reader.CurrentToken;
		if (group.GroupCode != 2)
		{
			throw new System.Exception();
		}
		text = (string)group.Value;
		reader.AdvanceToken();
		group = reader.CurrentToken;
		// Reading stops at group code 0, 2 or 101, or at the sentinel. Codes other than 91 and 280
		// are passed over.
		while (group.GroupCode != 0 && group.GroupCode != 2 && group.GroupCode != 101 && reader.CurrentToken != GroupValue.Sentinel)
		{
			switch (group.GroupCode)
			{
			case 91:
				flags = (AttributeKind)(int)group.Value;
				break;
			case 280:
				// Assigns the field rather than the property, so DataSize is not recalculated from
				// TypeSizes here.
				typeCode = (byte)group.Value;
				break;
			}
			reader.AdvanceToken();
			group = reader.CurrentToken;
		}
	}

	public void WriteToDxf(DxfWriter writer)
	{
		// Only these three groups are written; the handles, sizes and chunks have no DXF form
		// here.
		writer.WriteValue(2, text);
		writer.WriteValue(280, (byte)typeCode);
		writer.WriteValue(91, (int)flags);
	}

	public void Dump(DumpWriter dumpWriter)
	{
		dumpWriter.WriteField(StringLookup.GetString(41630), (int)flags);
		dumpWriter.WriteField(StringLookup.GetString(41624), handle);
		dumpWriter.WriteField(StringLookup.GetString(41614), typeCode);
		dumpWriter.WriteField(StringLookup.GetString(41609), customTypeCode);
		dumpWriter.WriteField(StringLookup.GetString(41594), dataSize);
		dumpWriter.WriteField(StringLookup.GetString(41569), primaryHandle);
		dumpWriter.WriteField(StringLookup.GetString(41576), secondaryHandle);
		dumpWriter.WriteField(StringLookup.GetString(41567), chunks);
		dumpWriter.WriteField(StringLookup.GetString(41536), text);
	}
}
