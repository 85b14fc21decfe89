/*
 * Serializes a table made of a 32-bit seed, a count-prefixed list of 64-bit entries and an
 * optional jagged array of groups. Each group is a counted list of keyed entries, and each entry
 * carries its own counted list of 64-bit values. Counts always come before their items, and
 * WriteTo emits the fields in the order ReadFrom expects. ReadFrom appends to the existing lists,
 * so calling it twice on one instance accumulates entries.
 */
using System.Collections.Generic;
using QUAVIRA.Cad.IO.Dwg;
using QUAVIRA.Diagnostics;

namespace QUAVIRA.Cad.Model.DataStorage;

internal class DwgIndexTable : IDumpable
{
	/// <summary>
	/// A key plus a count-prefixed value list; a key with three values takes 8 + 8 + 3 × 8 = 40
	/// bytes.
	/// </summary>
	public class DwgIndexEntry : IDumpable
	{
		private ulong key;

		private readonly List<ulong> values = new List<ulong>();

		public ulong Key
		{
			get
			{
				return key;
			}
			set
			{
				key = value;
			}
		}

		public List<ulong> Values => values;

		internal void ReadFrom(DwgBinaryStream stream)
		{
			key = stream.ReadUInt64();
			// The count is a full 64-bit value, and values are appended after any already in the
			// list.
			ulong valueCount = stream.ReadUInt64();
			for (ulong i = 0uL; i < valueCount; i++)
			{
				values.Add(stream.ReadUInt64());
			}
		}

		internal void WriteTo(DwgBinaryStream stream)
		{
			stream.WriteUInt64(key);
			stream.WriteUInt64((ulong)values.Count);
			foreach (ulong value in values)
			{
				stream.WriteUInt64(value);
			}
		}

		public void Dump(DumpWriter dumpWriter)
		{
			dumpWriter.WriteField(StringLookup.GetString(41486), key);
			dumpWriter.WriteField(StringLookup.GetString(41975), values);
		}
	}

	private uint seed;

	private readonly List<ulong> entries = new List<ulong>();

	private DwgIndexEntry[][] groups;

	public uint Seed
	{
		get
		{
			return seed;
		}
		set
		{
			seed = value;
		}
	}

	public List<ulong> Entries => entries;

	public DwgIndexEntry[][] Groups
	{
		get
		{
			return groups;
		}
		set
		{
			groups = value;
		}
	}

	internal void ReadFrom(DwgBinaryStream stream)
	{
		seed = stream.ReadUInt32();
		ulong entryCount = stream.ReadUInt64();
		for (ulong i = 0uL; i < entryCount; i++)
		{
			entries.Add(stream.ReadUInt64());
		}
		uint groupCount = stream.ReadUInt32();
		// With zero groups nothing more is read, and groups keeps its previous value, which is
		// null on a new instance.
		if (groupCount <= 0)
		{
			return;
		}
		// A 32-bit value between the group count and the first group is read and discarded;
		// WriteTo puts a zero in this position.
		stream.ReadUInt32();
		List<DwgIndexEntry[]> groupList = new List<DwgIndexEntry[]>();
		for (uint i = 0u; i < groupCount; i++)
		{
			uint entryInGroupCount = stream.ReadUInt32();
			List<DwgIndexEntry> group = new List<DwgIndexEntry>();
			for (uint j = 0u; j < entryInGroupCount; j++)
			{
				DwgIndexEntry entry = new DwgIndexEntry();
				entry.ReadFrom(stream);
				group.Add(entry);
			}
			groupList.Add(group.ToArray());
		}
		groups = groupList.ToArray();
	}

	internal void WriteTo(DwgBinaryStream stream)
	{
		stream.WriteUInt32(seed);
		stream.WriteUInt64((ulong)entries.Count);
		foreach (ulong entry in entries)
		{
			stream.WriteUInt64(entry);
		}
		// A null group array is written as count zero, so ReadFrom stops at the same point.
		stream.WriteUInt32(groups == null ? 0u : (uint)groups.Length);
		if (groups == null || groups.Length == 0)
		{
			return;
		}
		// Fills the 32-bit slot that ReadFrom skips, and keeps the two methods aligned.
		stream.WriteUInt32(0u);
		DwgIndexEntry[][] array = groups;
		for (int i = 0; i < array.Length; i++)
		{
			DwgIndexEntry[] group = array[i];
			// Each group's own entry count comes before its entries, as ReadFrom reads them.
			stream.WriteUInt32((uint)group.Length);
			foreach (DwgIndexEntry entry in group)
			{
				entry.WriteTo(stream);
			}
		}
	}

	public void Dump(DumpWriter dumpWriter)
	{
		dumpWriter.WriteField(StringLookup.GetString(41547), seed);
		dumpWriter.WriteField(StringLookup.GetString(41531), entries);
		dumpWriter.WriteLine(StringLookup.GetString(41517));
		if (groups != null)
		{
			foreach (DwgIndexEntry[] group in groups)
			{
				dumpWriter.WriteLine(StringLookup.GetString(41502));
				foreach (DwgIndexEntry entry in group)
				{
					dumpWriter.WriteField(StringLookup.GetString(41477), entry);
				}
				dumpWriter.WriteLine(StringLookup.GetString(41472));
			}
		}
		dumpWriter.WriteLine(StringLookup.GetString(41472));
	}
}
