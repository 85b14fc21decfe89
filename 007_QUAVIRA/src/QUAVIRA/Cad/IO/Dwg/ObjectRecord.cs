/*
 * Holds an optional tag, an index and a data stream for one record. DwgFileWriter writes tagged
 * records into its header table sorted by tag, together with their index and DataLength. A record
 * built without data gets index 0, and its DataLength reads as 0.
 */
using System;
using System.IO;

namespace QUAVIRA.Cad.IO.Dwg;

internal class ObjectRecord : IComparable<ObjectRecord>
{
	private int? tag;

	private int index;

	private MemoryStream data;

	public int? Tag => tag;

	public int Index => index;

	public MemoryStream Data
	{
		get
		{
			return data;
		}
		set
		{
			data = value;
		}
	}

	public long DataLength
	{
		get
		{
			long result = 0L;
			if (data != null)
			{
				result = data.Length;
			}
			return result;
		}
	}

	public ObjectRecord(int? tag, int index, MemoryStream data)
	{
		this.tag = tag;
		this.index = index;
		this.data = data;
		if (data == null)
		{
			this.index = 0;
		}
	}

	/// <summary>
	/// Untagged records sort before tagged ones, and tagged records sort by ascending tag. Two
	/// untagged records compare as equal.
	/// </summary>
	public int CompareTo(ObjectRecord other)
	{
		int result;
		if (tag.HasValue)
		{
			if (other.tag.HasValue)
			{
				if (tag.Value < other.tag.Value)
				{
					result = -1;
				}
				else if (tag.Value > other.tag.Value)
				{
					result = 1;
				}
				else
				{
					result = 0;
				}
			}
			else
			{
				result = 1;
			}
		}
		else if (other.tag.HasValue)
		{
			result = -1;
		}
		else
		{
			result = 0;
		}
		return result;
	}
}
