/*
 * Holds a fixed-layout header and moves it field by field through the serializer's DwgStream: a
 * 16-bit magic, six version bytes, eight 32-bit values and eight trailing bytes. The constructor
 * fills the version bytes from an ASCII string. ReadFrom overwrites every field from the stream,
 * and WriteTo refuses to write unless exactly six version bytes are present. The two handle
 * offsets are stored raw, and the bit-offset properties show them scaled by 16.
 */
using System;
using System.Runtime.CompilerServices;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Dwg;
using QUAVIRA.Collections.Generic;
using QUAVIRA.Diagnostics;
using QUAVIRA.IO;
using QUAVIRA.Text;

namespace QUAVIRA.Cad.Model.DataStorage;

/// <summary>
/// Metadata needed to process data stored in dataStorage object as defined in DWG specification.
/// </summary>
internal class DwgHeader : IDumpable
{
	/// <summary>
	/// Default that WriteTo emits for a header built in code; ReadFrom replaces it with the stored
	/// value.
	/// </summary>
	private ushort magic = 54700;

	private byte[] versionBytes;

	private uint previewAddress;

	private int maintenanceVersion;

	private uint sectionPageAddress;

	private int summaryAddress;

	private int drawingFlag = 1;

	private int codePage;

	private int firstHandleOffset;

	private int lastHandleOffset;

	/// <summary>
	/// 2 (magic) + 6 (version) + 8 × 4 (fields) + 8 (padding) = 48, the byte count ReadFrom
	/// consumes and WriteTo emits.
	/// </summary>
	internal const int HeaderSize = 48;

	public ushort Magic
	{
		get
		{
			return magic;
		}
		set
		{
			magic = value;
		}
	}

	public byte[] VersionBytes
	{
		get
		{
			return versionBytes;
		}
		set
		{
			versionBytes = value;
		}
	}

	public uint PreviewAddress
	{
		get
		{
			return previewAddress;
		}
		set
		{
			previewAddress = value;
		}
	}

	public int MaintenanceVersion
	{
		get
		{
			return maintenanceVersion;
		}
		set
		{
			maintenanceVersion = value;
		}
	}

	public uint SectionPageAddress
	{
		get
		{
			return sectionPageAddress;
		}
		set
		{
			// Only multiples of 128 are accepted: 256 passes and 200 throws. ReadFrom assigns the
			// field directly and so bypasses this check.
			if (value % 128 != 0)
			{
				throw new Exception(StringLookup.GetString(41165));
			}
			sectionPageAddress = value;
		}
	}

	public int SummaryAddress
	{
		get
		{
			return summaryAddress;
		}
		set
		{
			summaryAddress = value;
		}
	}

	public int DrawingFlag
	{
		get
		{
			return drawingFlag;
		}
		set
		{
			drawingFlag = value;
		}
	}

	public int CodePage
	{
		get
		{
			return codePage;
		}
		set
		{
			codePage = value;
		}
	}

	public int FirstHandleOffset
	{
		get
		{
			return firstHandleOffset;
		}
		set
		{
			firstHandleOffset = value;
		}
	}

	public ulong FirstHandleBitOffset
	{
		get
		{
			// Stored value times 16, so a stored 3 reads back as 48.
			return (ulong)firstHandleOffset << 4;
		}
		set
		{
			// Rejects values with any of the low four bits set, so the shift loses nothing: 48
			// stores 3, and 50 throws.
			if ((value & 0xF) != 0)
			{
				throw new ArgumentException();
			}
			firstHandleOffset = (int)(value >> 4);
		}
	}

	public int LastHandleOffset
	{
		get
		{
			return lastHandleOffset;
		}
		set
		{
			lastHandleOffset = value;
		}
	}

	public ulong LastHandleBitOffset
	{
		get
		{
			// Same ×16 scaling as FirstHandleBitOffset, so a stored 5 reads back as 80.
			return (ulong)lastHandleOffset << 4;
		}
		set
		{
			if ((value & 0xF) != 0)
			{
				throw new ArgumentException();
			}
			lastHandleOffset = (int)(value >> 4);
		}
	}

	public DwgHeader(string recordType)
	{
		// The length of recordType is not checked here, but WriteTo throws unless this comes to
		// exactly six bytes.
		versionBytes = Encodings.Ascii.GetBytes(recordType);
	}

	public virtual void Dump(DumpWriter dumpWriter)
	{
		dumpWriter.WriteField(StringLookup.GetString(41119), magic);
		dumpWriter.WriteField(StringLookup.GetString(41093), Encodings.Ascii.GetString(versionBytes, 0, versionBytes.Length));
		dumpWriter.WriteField(StringLookup.GetString(41088), previewAddress);
		dumpWriter.WriteField(StringLookup.GetString(41075), maintenanceVersion);
		dumpWriter.WriteField(StringLookup.GetString(41082), sectionPageAddress);
		dumpWriter.WriteField(StringLookup.GetString(41070), summaryAddress);
		dumpWriter.WriteField(StringLookup.GetString(41045), drawingFlag);
		dumpWriter.WriteField(StringLookup.GetString(41025), codePage);
		dumpWriter.WriteField(StringLookup.GetString(41032), firstHandleOffset);
		dumpWriter.WriteField(StringLookup.GetString(41006), lastHandleOffset);
	}

	public override string ToString()
	{
		// Null only if VersionBytes was assigned null after construction.
		if (versionBytes != null)
		{
			return Encodings.Ascii.GetString(versionBytes, 0, versionBytes.Length);
		}
		return string.Empty;
	}

	internal void ReadFrom(DocumentData.DwgModelSerializer serializer)
	{
		DwgBinaryStream stream = serializer.DwgStream;
		magic = stream.ReadUInt16();
		// Six bytes are read regardless of content, matching the six that WriteTo insists on.
		versionBytes = stream.ReadBytes(6);
		previewAddress = stream.ReadUInt32();
		maintenanceVersion = stream.ReadInt32();
		sectionPageAddress = stream.ReadUInt32();
		summaryAddress = stream.ReadInt32();
		drawingFlag = stream.ReadInt32();
		codePage = stream.ReadInt32();
		firstHandleOffset = stream.ReadInt32();
		lastHandleOffset = stream.ReadInt32();
		// The eight trailing bytes are consumed without checking them, which brings the total read
		// to HeaderSize.
		stream.ReadBytes(8);
	}

	internal void WriteTo(DocumentData.DwgModelSerializer serializer)
	{
		DwgBinaryStream stream = serializer.DwgStream;
		stream.WriteUInt16(magic);
		// The length check runs after the magic has been written, so a failure leaves two bytes
		// already in the stream.
		if (versionBytes == null || versionBytes.Length != 6)
		{
			throw new Exception(StringLookup.GetString(40964));
		}
		stream.WriteBytes(versionBytes, 0, versionBytes.Length);
		stream.WriteUInt32(previewAddress);
		stream.WriteInt32(maintenanceVersion);
		stream.WriteUInt32(sectionPageAddress);
		stream.WriteInt32(summaryAddress);
		stream.WriteInt32(drawingFlag);
		stream.WriteInt32(codePage);
		stream.WriteInt32(firstHandleOffset);
		stream.WriteInt32(lastHandleOffset);
		// Pads with eight bytes of value 85 so the written header reaches HeaderSize.
		for (int i = 0; i < 8; i++)
		{
			stream.WriteByte(85);
		}
	}
}
