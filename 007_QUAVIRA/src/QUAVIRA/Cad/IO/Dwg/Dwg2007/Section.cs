/*
 * Holds one named section's metadata, a list of per-page ChecksumState entries and a MemoryStream
 * of its bytes. Create returns a section with an empty stream, while both constructors leave the
 * stream null until Stream is set. ComputePageCount derives PageCount from the stream length and
 * PageSize.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace QUAVIRA.Cad.IO.Dwg.Dwg2007;

internal class Section
{
	private string name = string.Empty;

	private ulong offset;

	private ulong pageSize;

	private ulong compressedSize;

	private ulong decompressedSize;

	private ulong checksum;

	private ulong encoding;

	private bool isCompressed;

	private ulong pageCount;

	private List<ChecksumState> pages = new List<ChecksumState>();

	private MemoryStream stream;

	public Section()
	{
	}

	public Section(string name)
	{
		this.name = name;
	}

	public string Name
	{
		get
		{
			return name;
		}
		set
		{
			name = value;
		}
	}

	public ulong Offset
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

	public ulong PageSize
	{
		get
		{
			return pageSize;
		}
		set
		{
			pageSize = value;
		}
	}

	public ulong CompressedSize
	{
		get
		{
			return compressedSize;
		}
		set
		{
			compressedSize = value;
		}
	}

	public ulong DecompressedSize
	{
		get
		{
			return decompressedSize;
		}
		set
		{
			decompressedSize = value;
		}
	}

	public ulong Checksum
	{
		get
		{
			return checksum;
		}
		set
		{
			checksum = value;
		}
	}

	public ulong Encoding
	{
		get
		{
			return encoding;
		}
		set
		{
			encoding = value;
		}
	}

	public bool IsCompressed
	{
		get
		{
			return isCompressed;
		}
		set
		{
			isCompressed = value;
		}
	}

	public ulong PageCount
	{
		get
		{
			return pageCount;
		}
		set
		{
			pageCount = value;
		}
	}

	/// <summary>
	/// There is no setter. The list created with the object is the one always returned, and its
	/// contents can be changed through it.
	/// </summary>
	public List<ChecksumState> Pages => pages;

	public MemoryStream Stream
	{
		get
		{
			return stream;
		}
		set
		{
			stream = value;
		}
	}

	public static Section Create(string name)
	{
		return new Section(name)
		{
			stream = new MemoryStream()
		};
	}

	/// <summary>
	/// Rounds up: 1000 bytes with PageSize 256 gives (1000 + 255) / 256 = 4 pages, and an empty
	/// stream gives 0. A null stream throws, and PageSize 0 makes the ulong division throw
	/// DivideByZeroException.
	/// </summary>
	public void ComputePageCount()
	{
		if (stream == null)
		{
			throw new Exception(StringLookup.GetString(91548));
		}
		pageCount = ((ulong)stream.Length + pageSize - 1) / pageSize;
	}

	public override string ToString()
	{
		return name;
	}
}
