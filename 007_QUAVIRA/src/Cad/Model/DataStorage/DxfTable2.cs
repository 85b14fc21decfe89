/*
 * Holds one data storage table and converts it to and from two forms. The DWG binary form is a
 * list of handles and a list of records, each preceded by a 16-bit count. The DXF form is a flags
 * value, a name, then records and sub-objects, with ReadFromDxf choosing the reader by group code.
 * Sub-objects appear only in the DXF form and handles only in the binary form. Setting TableName
 * also resets Mode by comparing the name against two looked-up names, so a name read from DXF
 * updates Mode as well.
 */
using System;
using System.Collections.Generic;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Dwg;
using QUAVIRA.Diagnostics;

namespace QUAVIRA.Cad.Model.DataStorage;

internal class DxfTable2 : IDumpable
{
	private uint flags;

	private string tableName = string.Empty;

	private readonly List<ulong> handles = new List<ulong>();

	private readonly List<DxfSubObject> subObjects = new List<DxfSubObject>();

	private readonly List<DwgRecord> records = new List<DwgRecord>();

	private DataStorageKey mode = DataStorageKey.Undefined;

	public uint Flags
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

	public string TableName
	{
		get
		{
			return tableName;
		}
		set
		{
			tableName = value ?? string.Empty;
			if (tableName == StringLookup.GetString(41423))
			{
				mode = DataStorageKey.Alternate;
			}
			else if (tableName == StringLookup.GetString(41402))
			{
				mode = DataStorageKey.Default;
			}
			else
			{
				mode = DataStorageKey.Undefined;
			}
		}
	}

	public List<ulong> Handles => handles;

	public List<DxfSubObject> SubObjects => subObjects;

	public List<DwgRecord> Records => records;

	public DataStorageKey Mode
	{
		get
		{
			return mode;
		}
		set
		{
			mode = value;
		}
	}

	public void ReadFrom(DwgBinaryStream stream)
	{
		ushort handleCount = stream.ReadUInt16();
		// Presetting the capacity from the stored count avoids regrowing the list during the loop.
		handles.Capacity = handleCount;
		for (int i = 0; i < handleCount; i++)
		{
			handles.Add(stream.ReadUInt64());
		}
		ushort recordCount = stream.ReadUInt16();
		records.Capacity = recordCount;
		for (int j = 0; j < recordCount; j++)
		{
			DwgRecord record = new DwgRecord();
			record.ReadFrom(stream);
			records.Add(record);
		}
	}

	public void WriteTo(DwgBinaryStream stream)
	{
		// The count goes out as 16 bits, the same width ReadFrom reads back.
		stream.WriteUInt16((ushort)handles.Count);
		foreach (ulong handle in handles)
		{
			stream.WriteUInt64(handle);
		}
		stream.WriteUInt16((ushort)records.Count);
		foreach (DwgRecord record in records)
		{
			record.WriteTo(stream);
		}
	}

	public void ReadFromDxf(DxfReader reader)
	{
		// The reader must be on a group-0 token carrying the expected table marker, or this
		// throws.
		if (reader.CurrentToken.GroupCode != 0 || reader.CurrentToken.Value as string != StringLookup.GetString(41364))
		{
			throw new Exception(StringLookup.GetString(41369));
		}
		reader.AdvanceToken();
		// The next group-0 token starts the following object and is left unconsumed for the
		// caller.
		while (reader.CurrentToken.GroupCode != 0 && reader.CurrentToken != GroupValue.Sentinel)
		{
			switch (reader.CurrentToken.GroupCode)
			{
			case 90:
				// The int is reinterpreted as uint, so -1 becomes 4294967295, and WriteToDxf casts
				// it back to -1.
				flags = (uint)(int)reader.CurrentToken.Value;
				reader.AdvanceToken();
				break;
			case 1:
				// The assignment goes through the property so that Mode follows the new name.
				TableName = (string)reader.CurrentToken.Value;
				reader.AdvanceToken();
				break;
			case 2:
			{
				// Neither this case nor case 101 advances the reader here, because the nested
				// reader moves past its own tokens. DxfSubObject, for example, stops at the next
				// 0, 2 or 101 code.
				DwgRecord record = new DwgRecord();
				record.ReadFromDxf(reader);
				records.Add(record);
				break;
			}
			case 101:
			{
				DxfSubObject subObject = new DxfSubObject();
				subObject.ReadFromDxf(reader);
				subObjects.Add(subObject);
				break;
			}
			default:
				reader.AdvanceToken();
				break;
			}
		}
	}

	public void WriteToDxf(DxfWriter writer)
	{
		writer.WriteValue(0, StringLookup.GetString(41335));
		writer.WriteValue(90, (int)flags);
		writer.WriteValue(1, tableName);
		// All records are written before all sub-objects, whatever order they were read in.
		foreach (DwgRecord record in records)
		{
			record.WriteToDxf(writer);
		}
		foreach (DxfSubObject subObject in subObjects)
		{
			subObject.WriteToDxf(writer);
		}
	}

	public override string ToString()
	{
		return string.Format(StringLookup.GetString(41340), tableName, handles.Count, records.Count);
	}

	public void Dump(DumpWriter dumpWriter)
	{
		dumpWriter.WriteField(StringLookup.GetString(41305), flags);
		dumpWriter.WriteField(StringLookup.GetString(41283), tableName);
		dumpWriter.WriteField(StringLookup.GetString(41294), handles);
		dumpWriter.WriteField(StringLookup.GetString(41270), subObjects);
		dumpWriter.WriteField(StringLookup.GetString(41250), records);
	}
}
