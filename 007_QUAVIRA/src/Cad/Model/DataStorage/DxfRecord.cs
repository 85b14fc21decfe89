/*
 * Reads a named record from a DXF token stream and writes it back as group 2 (name) and group 280
 * (flags). ReadRecords requires the current token to be group 2, then hands each token to
 * TryReadGroup and skips any it does not handle. It stops at group 0, 2 or 101, or at the
 * sentinel. Subclasses can override TryReadGroup to claim more group codes.
 */
using System;
using QUAVIRA.Cad.IO;
using QUAVIRA.Diagnostics;

namespace QUAVIRA.Cad.Model.DataStorage;

internal class DxfRecord : IDumpable
{
	private string name = string.Empty;

	private ValueKind flags;

	/// <summary>
	/// Only set from outside; the reading and DXF writing here never touch it, only Dump does.
	/// </summary>
	private GroupValue owner;

	public string Name
	{
		get
		{
			return name;
		}
		set
		{
			name = value ?? string.Empty;
		}
	}

	public ValueKind Flags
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

	internal GroupValue Owner
	{
		get
		{
			return owner;
		}
		set
		{
			owner = value;
		}
	}

	public void ReadRecords(DxfReader reader)
	{
		if (reader.CurrentToken.GroupCode != 2)
		{
			throw new Exception(StringLookup.GetString(41465));
		}
		// The opening group 2 is consumed here as the name, so the loop's stop on group 2 ends at
		// the next record's name instead of this one.
		if (!TryReadGroup(reader))
		{
			reader.AdvanceToken();
		}
		while (reader.CurrentToken.GroupCode != 0 && reader.CurrentToken.GroupCode != 2 && reader.CurrentToken.GroupCode != 101 && reader.CurrentToken != GroupValue.Sentinel)
		{
			if (!TryReadGroup(reader))
			{
				reader.AdvanceToken();
			}
		}
	}

	/// <summary>
	/// Returns true only after advancing past the token it consumed. A false result leaves the
	/// token for ReadRecords to skip, so overrides must advance exactly when they return true.
	/// </summary>
	protected virtual bool TryReadGroup(DxfReader reader)
	{
		GroupValue group = reader.CurrentToken;
		bool handled = true;
		switch (group.GroupCode)
		{
		case 2:
			name = (string)group.Value;
			break;
		case 280:
			// The value is cast to byte before conversion, matching the byte that WriteToDxf
			// writes.
			flags = (ValueKind)(byte)group.Value;
			break;
		default:
			handled = false;
			break;
		}
		if (handled)
		{
			reader.AdvanceToken();
		}
		return handled;
	}

	public virtual void WriteToDxf(DxfWriter writer)
	{
		writer.WriteValue(2, name);
		writer.WriteValue(280, (byte)flags);
	}

	public void Dump(DumpWriter dumpWriter)
	{
		dumpWriter.WriteField(StringLookup.GetString(41426), name);
		dumpWriter.WriteField(StringLookup.GetString(41437), (byte)flags);
		dumpWriter.WriteField(StringLookup.GetString(41412), owner);
	}
}
