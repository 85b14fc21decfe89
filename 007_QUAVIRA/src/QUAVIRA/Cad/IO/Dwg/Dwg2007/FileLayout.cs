/*
 * Holds layout values as plain mutable 64-bit fields, each exposed through a get/set property that
 * stores and returns the value with no check, conversion or link to other fields. Most fields
 * start at zero, and seven start at fixed defaults that stay until overwritten. Nothing here
 * orders calls or checks that offsets, lengths, counts and paddings agree with one another, so any
 * consistency between them must be kept by whatever code fills this object in.
 */
namespace QUAVIRA.Cad.IO.Dwg.Dwg2007;

internal class FileLayout
{
	/// <summary>
	/// This starts at 112 rather than zero, so a fresh instance reports that value until
	/// PrimaryHeaderSize is set.
	/// </summary>
	private ulong primaryHeaderSize = 112uL;

	private ulong secondaryHeaderSize;

	private ulong pageCountLimit;

	private ulong pageGapCount;

	private ulong sectionAlignment;

	private ulong dataOffset;

	private ulong dataLength;

	private ulong maxRecordSize;

	private ulong tableOffset;

	private ulong indexOffset;

	private ulong indexLength;

	private ulong classOffset;

	private ulong classLength;

	private ulong objectOffset;

	/// <summary>
	/// FlagsWordA and FlagsWordB start at 32 and 64. Each is stored as a whole value, and no single
	/// bit of either is read or tested in this class.
	/// </summary>
	private ulong flagsWordA = 32uL;

	private ulong flagsWordB = 64uL;

	private ulong recordTypeMask;

	/// <summary>
	/// This starts at 63488. No setter here compares RecordTypeMask or any other field against it.
	/// </summary>
	private ulong recordTypeLimit = 63488uL;

	/// <summary>
	/// RecordVersion and RecordRevision default to 4 and 1 and are otherwise ordinary stored
	/// values.
	/// </summary>
	private ulong recordVersion = 4uL;

	private ulong recordRevision = 1uL;

	private ulong compressedOffset;

	private ulong compressedLength;

	private ulong decompressedLength;

	private ulong trailerOffset;

	private ulong streamOffset;

	private ulong streamLength;

	private ulong pageSize;

	private ulong pageTotal;

	private ulong sectionSize;

	/// <summary>
	/// This starts at 393472. SectionSize and SectionCount are not checked against it when they are
	/// set.
	/// </summary>
	private ulong sectionLimit = 393472uL;

	private ulong sectionCount;

	private ulong headerPadding;

	private ulong trailerPadding;

	private ulong reservedValue;

	/// <summary>
	/// Every property below follows this pattern: the setter accepts any ulong, including zero, and
	/// the getter returns it unchanged.
	/// </summary>
	public ulong PrimaryHeaderSize
	{
		get
		{
			return primaryHeaderSize;
		}
		set
		{
			primaryHeaderSize = value;
		}
	}

	public ulong SecondaryHeaderSize
	{
		get
		{
			return secondaryHeaderSize;
		}
		set
		{
			secondaryHeaderSize = value;
		}
	}

	public ulong PageCountLimit
	{
		get
		{
			return pageCountLimit;
		}
		set
		{
			pageCountLimit = value;
		}
	}

	public ulong PageGapCount
	{
		get
		{
			return pageGapCount;
		}
		set
		{
			pageGapCount = value;
		}
	}

	public ulong SectionAlignment
	{
		get
		{
			return sectionAlignment;
		}
		set
		{
			sectionAlignment = value;
		}
	}

	public ulong DataOffset
	{
		get
		{
			return dataOffset;
		}
		set
		{
			dataOffset = value;
		}
	}

	public ulong DataLength
	{
		get
		{
			return dataLength;
		}
		set
		{
			dataLength = value;
		}
	}

	public ulong MaxRecordSize
	{
		get
		{
			return maxRecordSize;
		}
		set
		{
			maxRecordSize = value;
		}
	}

	/// <summary>
	/// Index and class offsets and lengths are separate fields. Nothing checks that an offset plus
	/// its length stays inside DataLength or any other bound.
	/// </summary>
	public ulong IndexOffset
	{
		get
		{
			return indexOffset;
		}
		set
		{
			indexOffset = value;
		}
	}

	public ulong IndexLength
	{
		get
		{
			return indexLength;
		}
		set
		{
			indexLength = value;
		}
	}

	public ulong ClassOffset
	{
		get
		{
			return classOffset;
		}
		set
		{
			classOffset = value;
		}
	}

	public ulong ClassLength
	{
		get
		{
			return classLength;
		}
		set
		{
			classLength = value;
		}
	}

	public ulong ObjectOffset
	{
		get
		{
			return objectOffset;
		}
		set
		{
			objectOffset = value;
		}
	}

	public ulong TrailerOffset
	{
		get
		{
			return trailerOffset;
		}
		set
		{
			trailerOffset = value;
		}
	}

	public ulong TableOffset
	{
		get
		{
			return tableOffset;
		}
		set
		{
			tableOffset = value;
		}
	}

	public ulong FlagsWordA
	{
		get
		{
			return flagsWordA;
		}
		set
		{
			flagsWordA = value;
		}
	}

	public ulong FlagsWordB
	{
		get
		{
			return flagsWordB;
		}
		set
		{
			flagsWordB = value;
		}
	}

	public ulong RecordTypeMask
	{
		get
		{
			return recordTypeMask;
		}
		set
		{
			recordTypeMask = value;
		}
	}

	public ulong RecordTypeLimit
	{
		get
		{
			return recordTypeLimit;
		}
		set
		{
			recordTypeLimit = value;
		}
	}

	public ulong RecordVersion
	{
		get
		{
			return recordVersion;
		}
		set
		{
			recordVersion = value;
		}
	}

	public ulong RecordRevision
	{
		get
		{
			return recordRevision;
		}
		set
		{
			recordRevision = value;
		}
	}

	/// <summary>
	/// CompressedLength and DecompressedLength are independent fields, and setting one neither
	/// updates nor checks the other.
	/// </summary>
	public ulong CompressedOffset
	{
		get
		{
			return compressedOffset;
		}
		set
		{
			compressedOffset = value;
		}
	}

	public ulong CompressedLength
	{
		get
		{
			return compressedLength;
		}
		set
		{
			compressedLength = value;
		}
	}

	public ulong DecompressedLength
	{
		get
		{
			return decompressedLength;
		}
		set
		{
			decompressedLength = value;
		}
	}

	public ulong StreamOffset
	{
		get
		{
			return streamOffset;
		}
		set
		{
			streamOffset = value;
		}
	}

	public ulong StreamLength
	{
		get
		{
			return streamLength;
		}
		set
		{
			streamLength = value;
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

	public ulong PageTotal
	{
		get
		{
			return pageTotal;
		}
		set
		{
			pageTotal = value;
		}
	}

	public ulong SectionSize
	{
		get
		{
			return sectionSize;
		}
		set
		{
			sectionSize = value;
		}
	}

	public ulong SectionLimit
	{
		get
		{
			return sectionLimit;
		}
		set
		{
			sectionLimit = value;
		}
	}

	public ulong SectionCount
	{
		get
		{
			return sectionCount;
		}
		set
		{
			sectionCount = value;
		}
	}

	/// <summary>
	/// HeaderPadding and TrailerPadding are stored as given and are not derived from the offsets or
	/// sizes held here.
	/// </summary>
	public ulong HeaderPadding
	{
		get
		{
			return headerPadding;
		}
		set
		{
			headerPadding = value;
		}
	}

	public ulong TrailerPadding
	{
		get
		{
			return trailerPadding;
		}
		set
		{
			trailerPadding = value;
		}
	}

	public ulong ReservedValue
	{
		get
		{
			return reservedValue;
		}
		set
		{
			reservedValue = value;
		}
	}
}
