/*
 * Reads and writes one sub-object entry of a DXF data storage table. The entry is a group-101
 * marker followed by an index (95) or a label (1), a count (90) and an optional payload that
 * begins at group code 2. ReadFromDxf expects the reader on the marker and leaves it on the token
 * that ended the entry, so the enclosing table loop can continue from there.
 */
using System;
using QUAVIRA.Cad.IO;
using QUAVIRA.Diagnostics;

namespace QUAVIRA.Cad.Model.DataStorage;

internal class DxfSubObject : IDumpable
{
	/// <summary>
	/// A value of -1 means no index is set, and WriteToDxf then writes the label instead.
	/// </summary>
	private int index = -1;

	private string label = string.Empty;

	private int count;

	private DxfPayloadStorage extraData;

	public int Index
	{
		get
		{
			return index;
		}
		set
		{
			index = value;
		}
	}

	public string Label
	{
		get
		{
			return label;
		}
		set
		{
			label = value ?? string.Empty;
		}
	}

	public int Count
	{
		get
		{
			return count;
		}
		set
		{
			count = value;
		}
	}

	public DxfPayloadStorage ExtraData
	{
		get
		{
			return extraData;
		}
		set
		{
			extraData = value;
		}
	}

	public void ReadFromDxf(DxfReader reader)
	{
		GroupValue group = reader.CurrentToken;
		// The reader must already be on the marker token; any other group code or string throws.
		if (group.GroupCode != 101 || (string)group.Value != StringLookup.GetString(41239))
		{
			throw new Exception();
		}
		reader.AdvanceToken();
		group = reader.CurrentToken;
		// Codes 0, 2 and 101 end the entry without being consumed, so the caller sees them next,
		// and codes other than 95, 1 and 90 are skipped.
		while (group.GroupCode != 0 && group.GroupCode != 2 && group.GroupCode != 101 && reader.CurrentToken != GroupValue.Sentinel)
		{
			switch (group.GroupCode)
			{
			case 95:
				index = (int)group.Value;
				break;
			case 1:
				label = (string)group.Value;
				break;
			case 90:
				count = (int)group.Value;
				break;
			}
			reader.AdvanceToken();
			group = reader.CurrentToken;
		}
		// Only an entry that stopped on group code 2 gets a payload, and the payload reads its own
		// records from that point on.
		if (group.GroupCode == 2)
		{
			extraData = new DxfPayloadStorage();
			extraData.ReadRecords(reader);
		}
	}

	public void WriteToDxf(DxfWriter writer)
	{
		writer.WriteValue(101, StringLookup.GetString(41244));
		// An index of 3 writes "95, 3" and no label, while -1 writes the label under code 1, so
		// only one of the two is ever written.
		if (index != -1)
		{
			writer.WriteValue(95, index);
		}
		else
		{
			writer.WriteValue(1, label);
		}
		writer.WriteValue(90, count);
		extraData.WriteToDxf(writer);
	}

	public override string ToString()
	{
		return string.Format(StringLookup.GetString(41217), index, label);
	}

	public void Dump(DumpWriter dumpWriter)
	{
		dumpWriter.WriteField(StringLookup.GetString(41726), index);
		dumpWriter.WriteField(StringLookup.GetString(41723), label);
		dumpWriter.WriteField(StringLookup.GetString(41700), count);
		dumpWriter.WriteField(StringLookup.GetString(41710), extraData);
	}
}
