/*
 * Packs DWG bit-coded values into a stream. Bits fill pendingByte from its most significant bit
 * down, and each completed byte goes straight to the stream, so any value can start at any bit
 * offset. Two-bit codes, compressed shorts, longs, doubles, colours and handles are all built on
 * WriteBit, WriteBitCode and WriteByte, and each write opens and closes an entry on the optional
 * tracer. Static factories pick a concrete writer by DXF version, or a group of writers over the
 * target stream and scratch memory streams. Bit positions can be saved with GetPositionInBits or
 * WriteLongPlaceholder and revisited with SetPositionInBits, and a trailing partial byte reaches
 * the stream only through Flush.
 */
using System;
using System.IO;
using System.Text;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.IO;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.IO.Dwg;

/// <summary>
/// Derived classes supply the version-dependent writes declared abstract below (strings, colours,
/// thickness, default vectors, entity colours); the bit packing and the encodings shared by all
/// versions live here.
/// </summary>
internal abstract class DwgWriterBase : DwgFilerBase, DwgBitWriter
{
	private Stream stream;

	/// <summary>
	/// Number of bits already placed in pendingByte, always 0 to 7; at 0 the writer is byte-aligned
	/// and bytes go to the stream unshifted.
	/// </summary>
	private int bitIndex;

	/// <summary>
	/// Bits written since the last byte boundary, held in the high end of the byte; they are not
	/// yet in the stream.
	/// </summary>
	private byte pendingByte;

	/// <summary>
	/// Index found by looking up the encoding's code page in CodePageTable when the writer is
	/// built.
	/// </summary>
	private int codePageIndex;

	private Encoding encoding;

	private DxfVersion version;

	private Action<DxfObject> objectCallback;

	protected DwgTracer tracer;

	protected const byte SevenBitMask = 127;

	protected const byte SixBitMask = 63;

	protected const byte HighBitFlag = 128;

	protected DwgWriterBase(Stream stream, Encoding encoding, DxfVersion version, Action<DxfObject> objectCallback)
	{
		this.stream = stream;
		this.encoding = encoding;
		this.version = version;
		this.objectCallback = objectCallback;
		codePageIndex = CodePageTable.GetCodePageIndex((DrawingCodePage)encoding.CodePage);
	}

	public Stream BaseStream => stream;

	public DxfVersion Version => version;

	public long Position
	{
		get
		{
			return stream.Position;
		}
		set
		{
			stream.Position = value;
		}
	}

	public int BitPosition => bitIndex;

	public Encoding Encoding => encoding;

	/// <summary>
	/// Defaults to the constructor's encoding; derived writers may return another one.
	/// </summary>
	public virtual Encoding ActiveEncoding => encoding;

	public int CodePageIndex => codePageIndex;

	/// <summary>
	/// In this base class a single stream serves as main, data and handle writer, so all three
	/// return this instance.
	/// </summary>
	public DwgFilerBase MainWriter => this;

	public DwgFilerBase DataWriter => this;

	public DwgFilerBase HandleWriter => this;

	internal DwgTracer Tracer
	{
		get
		{
			return tracer;
		}
		set
		{
			tracer = value;
		}
	}

	internal Action<DxfObject> ObjectCallback
	{
		get
		{
			return objectCallback;
		}
		set
		{
			objectCallback = value;
		}
	}

	/// <summary>
	/// Picks one plain writer by version range, tested in order: AutoCad13 up to but not including
	/// AutoCad2000, then below AutoCad2004, then below AutoCad2007, then exactly Dxf21, then the
	/// AutoCad2010 to AutoCad2013 test. None of these writers gets an object callback.
	/// </summary>
	public static DwgBitWriter CreateBasicWriter(DxfVersion version, Stream stream, Encoding encoding)
	{
		if (version >= DxfVersion.AutoCad13 && version < DxfVersion.AutoCad2000)
		{
			return new LegacyDwgWriter(stream, encoding, version, null);
		}
		if (version < DxfVersion.AutoCad2004)
		{
			return new DefaultFlagWriter(stream, encoding, version, null);
		}
		if (version < DxfVersion.AutoCad2007)
		{
			return new EntityColorWriter(stream, encoding, version, null);
		}
		if (version == DxfVersion.Dxf21)
		{
			return new UnicodeWriter(stream, encoding, version, null);
		}
		if (version >= DxfVersion.AutoCad2010 || version <= DxfVersion.AutoCad2013)
		{
			return new BitCodedWriter(stream, encoding, version, null);
		}
		throw new InternalException(StringLookup.GetString(65866) + version.ToString() + StringLookup.GetString(65841));
	}

	/// <summary>
	/// Uses the same version ranges as CreateBasicWriter. For Dxf21 and later it wraps three
	/// writers of one kind in a Dwg2007Writer: the first writes to the target stream and the other
	/// two to fresh MemoryStreams.
	/// </summary>
	public static DwgBitWriter CreateContainerWriter(DxfVersion version, Stream stream, Encoding encoding)
	{
		if (version >= DxfVersion.AutoCad13 && version < DxfVersion.AutoCad2000)
		{
			return new LegacyDwgWriter(stream, encoding, version, null);
		}
		if (version < DxfVersion.AutoCad2004)
		{
			return new DefaultFlagWriter(stream, encoding, version, null);
		}
		if (version < DxfVersion.AutoCad2007)
		{
			return new EntityColorWriter(stream, encoding, version, null);
		}
		if (version == DxfVersion.Dxf21)
		{
			return new global::QUAVIRA.Cad.IO.Dwg.Dwg2007.Dwg2007Writer(stream, new UnicodeWriter(stream, encoding, version, null), new UnicodeWriter(new MemoryStream(), encoding, version, null), new UnicodeWriter(new MemoryStream(), encoding, version, null));
		}
		if (version >= DxfVersion.AutoCad2010 || version <= DxfVersion.AutoCad2013)
		{
			return new global::QUAVIRA.Cad.IO.Dwg.Dwg2007.Dwg2007Writer(stream, new BitCodedWriter(stream, encoding, version, null), new BitCodedWriter(new MemoryStream(), encoding, version, null), new BitCodedWriter(new MemoryStream(), encoding, version, null));
		}
		throw new InternalException(StringLookup.GetString(65825) + version.ToString() + StringLookup.GetString(65832));
	}

	/// <summary>
	/// Same version choice as the container factory, but the callback goes only to the last writer
	/// passed in, which always writes to a fresh MemoryStream. Below AutoCad2007 a
	/// DwgR13DualStreamWriter pairs a target-stream writer with that memory writer.
	/// </summary>
	public static DwgBitWriter CreateContainerWriterWithCallback(DxfVersion version, Stream stream, Encoding encoding, Action<DxfObject> objectCallback)
	{
		if (version >= DxfVersion.AutoCad13 && version < DxfVersion.AutoCad2000)
		{
			return new global::QUAVIRA.Cad.IO.Dwg.DwgR13.DwgR13DualStreamWriter(stream, new LegacyDwgWriter(stream, encoding, version, null), new LegacyDwgWriter(new MemoryStream(), encoding, version, objectCallback));
		}
		if (version < DxfVersion.AutoCad2004)
		{
			return new global::QUAVIRA.Cad.IO.Dwg.DwgR13.DwgR13DualStreamWriter(stream, new DefaultFlagWriter(stream, encoding, version, null), new DefaultFlagWriter(new MemoryStream(), encoding, version, objectCallback));
		}
		if (version < DxfVersion.AutoCad2007)
		{
			return new global::QUAVIRA.Cad.IO.Dwg.DwgR13.DwgR13DualStreamWriter(stream, new EntityColorWriter(stream, encoding, version, null), new EntityColorWriter(new MemoryStream(), encoding, version, objectCallback));
		}
		if (version == DxfVersion.Dxf21)
		{
			return new global::QUAVIRA.Cad.IO.Dwg.Dwg2007.Dwg2007Writer(stream, new UnicodeWriter(stream, encoding, version, null), new UnicodeWriter(new MemoryStream(), encoding, version, null), new UnicodeWriter(new MemoryStream(), encoding, version, objectCallback));
		}
		if (version > DxfVersion.Dxf21)
		{
			return new global::QUAVIRA.Cad.IO.Dwg.Dwg2007.Dwg2007Writer(stream, new BitCodedWriter(stream, encoding, version, null), new BitCodedWriter(new MemoryStream(), encoding, version, null), new BitCodedWriter(new MemoryStream(), encoding, version, objectCallback));
		}
		throw new InternalException(StringLookup.GetString(65816) + version.ToString() + StringLookup.GetString(65807));
	}

	/// <summary>
	/// Copies exactly source.Length bytes page by page, so the last page is cut short. Example:
	/// length 10000 with page size 4096 writes 4096, 4096 and then 1808 bytes.
	/// </summary>
	public static void WritePagedStream(PagedMemoryStream source, DwgBitWriter writer)
	{
		int remaining = (int)source.Length;
		for (int i = 0; i < source.Pages.Count; i++)
		{
			int count = System.Math.Min(remaining, source.PageSize);
			writer.WriteBytes(source.Pages[i], 0, count);
			remaining -= count;
			if (remaining <= 0)
			{
				break;
			}
		}
	}

	public abstract void WriteBitThickness(double p0);

	public abstract void WriteVector3D(Vector3D p0);

	public abstract void WriteVector3DDefault(Vector3D p0);

	public abstract void WriteString(string p0);

	public abstract void WriteUnicodeString(string p0);

	public abstract void WriteColor(Color p0);

	public virtual void WriteCmColor(Color color)
	{
		WriteCmColor(this, color);
	}

	/// <summary>
	/// The index is written as BitShort 0, then the BitLong colour data and a flag byte (1 when a
	/// name follows, 2 when a book name follows). The numbers go through this writer and the
	/// strings through writer, which may be a separate stream.
	/// </summary>
	public virtual void WriteCmColor(DwgBitWriter writer, Color color)
	{
		if (tracer != null)
		{
			tracer.BeginEntry(DwgTraceKind.CmColor, color);
		}
		WriteBitShort(0);
		WriteBitLong((int)color.Data);
		byte flags = 0;
		bool hasName = !string.IsNullOrEmpty(color.Name);
		if (hasName)
		{
			flags |= 1;
		}
		bool hasBookName = !string.IsNullOrEmpty(color.ColorBookName);
		if (hasBookName)
		{
			flags |= 2;
		}
		WriteByte(flags);
		if (hasName)
		{
			writer.WriteString(color.Name);
		}
		if (hasBookName)
		{
			writer.WriteString(color.ColorBookName);
		}
		if (tracer != null)
		{
			tracer.EndEntry();
		}
	}

	/// <summary>
	/// A colour whose names, where the version stores any, go to <paramref name="writer"/>.
	/// Versions before 2004 store the colour index alone.
	/// </summary>
	public virtual void WriteColor(DwgBitWriter writer, Color color)
	{
		WriteColor(color);
	}

	/// <summary>
	/// The number of bytes in three bits, then the bytes, lowest first.
	/// </summary>
	public virtual void WriteBitLongLong(long value)
	{
		// Counts the bytes needed to hold the value, with 0 needing none. Example: 0x1234 needs 2
		// bytes, so the bits 0 1 0 are written, then 0x34 and 0x12.
		byte count = 0;
		for (ulong rest = (ulong)value; rest != 0; rest >>= 8)
		{
			count++;
		}
		WriteBit((count & 4) != 0);
		WriteBit((count & 2) != 0);
		WriteBit((count & 1) != 0);
		for (int i = 0; i < count; i++)
		{
			WriteByte((byte)((ulong)value >> (8 * i)));
		}
	}

	public abstract void WriteEntityColor(global::QUAVIRA.Cad.Model.Entities.EntityColor p0, Transparency p1, bool p2);

	/// <summary>
	/// Rewinds and truncates the stream and drops any pending bits, so the writer starts again from
	/// an empty, byte-aligned state.
	/// </summary>
	public void Reset()
	{
		stream.Position = 0L;
		ResetBits();
		stream.SetLength(0L);
	}

	public void WriteByte(byte value)
	{
		if (tracer != null)
		{
			tracer.BeginEntry(DwgTraceKind.Byte, value);
		}
		// When aligned, the byte goes out unchanged.
		if (bitIndex == 0)
		{
			WriteToStream(value);
		}
		else
		{
			// When unaligned, the top of the new byte completes pendingByte and its remaining low
			// bits become the new pendingByte. Example: bitIndex 3, pendingByte 0xA0 and value
			// 0xFF give 0xA0 | 0x1F = 0xBF written, with 0xFF << 5 = 0xE0 pending.
			int shift = 8 - bitIndex;
			byte combined = (byte)(pendingByte | (uint)(value >> bitIndex));
			WriteToStream(combined);
			pendingByte = (byte)(value << shift);
		}
		if (tracer != null)
		{
			tracer.EndEntry();
		}
	}

	public void WriteBytes(byte[] data)
	{
		if (tracer != null)
		{
			tracer.BeginEntry(DwgTraceKind.Bytes, data);
		}
		WriteRawBytes(data);
		if (tracer != null)
		{
			tracer.EndEntry();
		}
	}

	/// <summary>
	/// Writes bytes without a trace entry, so each raw writer below shows as a single entry of its
	/// own kind rather than also as a Bytes entry. It applies the same shift as WriteByte when
	/// unaligned.
	/// </summary>
	private void WriteRawBytes(byte[] data)
	{
		if (bitIndex == 0)
		{
			for (int i = 0; i < data.Length; i++)
			{
				byte value = data[i];
				WriteToStream(value);
			}
			return;
		}
		int shift = 8 - bitIndex;
		for (int j = 0; j < data.Length; j++)
		{
			byte value = data[j];
			byte combined = (byte)(pendingByte | (uint)(value >> bitIndex));
			WriteToStream(combined);
			pendingByte = (byte)(value << shift);
		}
	}

	public void WriteBytes(byte[] data, int offset, int count)
	{
		if (tracer != null)
		{
			// The traced copy holds only the slice that is written, not the whole array.
			byte[] traced = new byte[count];
			Array.Copy(data, offset, traced, 0, count);
			tracer.BeginEntry(DwgTraceKind.Bytes, traced);
		}
		if (bitIndex == 0)
		{
			int written = 0;
			int index = offset;
			while (written < count)
			{
				byte value = data[index];
				WriteToStream(value);
				written++;
				index++;
			}
		}
		else
		{
			int shift = 8 - bitIndex;
			int written = 0;
			int index = offset;
			while (written < count)
			{
				byte value = data[index];
				byte combined = (byte)(pendingByte | (uint)(value >> bitIndex));
				WriteToStream(combined);
				pendingByte = (byte)(value << shift);
				written++;
				index++;
			}
		}
		if (tracer != null)
		{
			tracer.EndEntry();
		}
	}

	/// <summary>
	/// Bits fill from bit 7 down. bitIndex 0 sets 0x80, and the eighth bit (bitIndex 7) sets bit 0,
	/// writes the byte out and clears the state.
	/// </summary>
	public void WriteBit(bool value)
	{
		if (tracer != null)
		{
			tracer.BeginEntry(DwgTraceKind.Bit, value);
		}
		if (bitIndex < 7)
		{
			if (value)
			{
				pendingByte |= (byte)(1 << 7 - bitIndex);
			}
			bitIndex++;
		}
		else
		{
			if (value)
			{
				pendingByte |= 1;
			}
			WriteToStream(pendingByte);
			ResetBits();
		}
		if (tracer != null)
		{
			tracer.EndEntry();
		}
	}

	/// <summary>
	/// Writes a two-bit code, high bit first.
	/// </summary>
	public void WriteBitCode(byte code)
	{
		if (tracer != null)
		{
			tracer.BeginEntry(DwgTraceKind.BitCode, code);
		}
		// With room for both bits, the code is shifted into place. Example: bitIndex 2 and code 3
		// OR in 0x30.
		if (bitIndex < 6)
		{
			pendingByte |= (byte)(code << 6 - bitIndex);
			bitIndex += 2;
		}
		else if (bitIndex == 6)
		{
			pendingByte |= code;
			WriteToStream(pendingByte);
			ResetBits();
		}
		else
		{
			pendingByte |= (byte)(code >> 1);
			WriteToStream(pendingByte);
			pendingByte = (byte)(code << 7);
			bitIndex = 1;
		}
		if (tracer != null)
		{
			tracer.EndEntry();
		}
	}

	public void WriteBitDouble(double value)
	{
		if (tracer != null)
		{
			tracer.BeginEntry(DwgTraceKind.BitDouble, value);
		}
		// 0.0 and 1.0 are stored as a bare code (2 and 1); any other value is code 0 followed by
		// its 8 little-endian bytes. Because the test is ==, -0.0 also takes the short form.
		if (value == 0.0)
		{
			WriteBitCode(2);
		}
		else if (value == 1.0)
		{
			WriteBitCode(1);
		}
		else
		{
			WriteBitCode(0);
			WriteBytes(LittleEndianBitConverter.GetBytes(value));
		}
		if (tracer != null)
		{
			tracer.EndEntry();
		}
	}

	/// <summary>
	/// Code 0 means the value equals the default. Otherwise the code depends on how many leading
	/// bytes match, counted from the most significant byte (index 7) down.
	/// </summary>
	public void WriteBitDoubleWithDefault(double value, double defaultValue)
	{
		if (tracer != null)
		{
			tracer.BeginEntry(DwgTraceKind.BitDoubleWithDefault, new DoublePair(value, defaultValue));
		}
		if (value == defaultValue)
		{
			WriteBitCode(0);
		}
		else
		{
			byte[] bytes = LittleEndianBitConverter.GetBytes(value);
			byte[] defaultBytes = LittleEndianBitConverter.GetBytes(defaultValue);
			int equalCount = 0;
			for (int i = 7; i >= 0; i--)
			{
				if (bytes[i] != defaultBytes[i])
				{
					break;
				}
				equalCount++;
			}
			// When at least the top 4 bytes match, only the low 4 bytes are stored, and the reader
			// takes the rest from the default.
			if (equalCount >= 4)
			{
				WriteBitCode(1);
				WriteBytes(bytes, 0, 4);
			}
			else if (equalCount >= 2)
			{
				WriteBitCode(2);
				WriteByte(bytes[4]);
				WriteByte(bytes[5]);
				WriteByte(bytes[0]);
				WriteByte(bytes[1]);
				WriteByte(bytes[2]);
				WriteByte(bytes[3]);
			}
			else
			{
				WriteBitCode(3);
				WriteBytes(bytes);
			}
		}
		if (tracer != null)
		{
			tracer.EndEntry();
		}
	}

	/// <summary>
	/// The raw writers store plain little-endian bytes with no code, still shifted to the current
	/// bit offset.
	/// </summary>
	public void WriteRawShort(short value)
	{
		if (tracer != null)
		{
			tracer.BeginEntry(DwgTraceKind.RawShort, value);
		}
		WriteRawBytes(LittleEndianBitConverter.GetBytes(value));
		if (tracer != null)
		{
			tracer.EndEntry();
		}
	}

	public void WriteRawUShort(ushort value)
	{
		if (tracer != null)
		{
			tracer.BeginEntry(DwgTraceKind.RawUShort, value);
		}
		WriteRawBytes(LittleEndianBitConverter.GetBytes(value));
		if (tracer != null)
		{
			tracer.EndEntry();
		}
	}

	public void WriteRawInt32(int value)
	{
		if (tracer != null)
		{
			tracer.BeginEntry(DwgTraceKind.RawInt, value);
		}
		WriteRawBytes(LittleEndianBitConverter.GetBytes(value));
		if (tracer != null)
		{
			tracer.EndEntry();
		}
	}

	public void WriteRawDouble(double value)
	{
		if (tracer != null)
		{
			tracer.BeginEntry(DwgTraceKind.RawDouble, value);
		}
		WriteRawBytes(LittleEndianBitConverter.GetBytes(value));
		if (tracer != null)
		{
			tracer.EndEntry();
		}
	}

	public void WriteRawUInt32(uint value)
	{
		if (tracer != null)
		{
			tracer.BeginEntry(DwgTraceKind.RawUInt, value);
		}
		WriteRawBytes(LittleEndianBitConverter.GetBytes(value));
		if (tracer != null)
		{
			tracer.EndEntry();
		}
	}

	public void WriteRawUInt64(ulong value)
	{
		if (tracer != null)
		{
			tracer.BeginEntry(DwgTraceKind.RawULong, value);
		}
		WriteRawBytes(LittleEndianBitConverter.GetBytes(value));
		if (tracer != null)
		{
			tracer.EndEntry();
		}
	}

	public void WriteBitPoint2D(Point2D point)
	{
		WriteBitDouble(point.X);
		WriteBitDouble(point.Y);
	}

	public void WriteBitPoint3D(Point3D point)
	{
		WriteBitDouble(point.X);
		WriteBitDouble(point.Y);
		WriteBitDouble(point.Z);
	}

	public void WriteRawPoint2D(Point2D point)
	{
		WriteRawDouble(point.X);
		WriteRawDouble(point.Y);
	}

	public void WriteRawPoint3D(Point3D point)
	{
		WriteRawDouble(point.X);
		WriteRawDouble(point.Y);
		WriteRawDouble(point.Z);
	}

	public void WriteBitVector2D(Vector2D vector)
	{
		WriteBitDouble(vector.X);
		WriteBitDouble(vector.Y);
	}

	public void WriteRawVector2D(Vector2D vector)
	{
		WriteRawDouble(vector.X);
		WriteRawDouble(vector.Y);
	}

	public void WriteRawVector3D(Vector3D vector)
	{
		WriteRawDouble(vector.X);
		WriteRawDouble(vector.Y);
		WriteRawDouble(vector.Z);
	}

	public void WriteBitVector3D(Vector3D vector)
	{
		WriteBitDouble(vector.X);
		WriteBitDouble(vector.Y);
		WriteBitDouble(vector.Z);
	}

	public void WriteBitPoint2DWithDefault(Point2D point, Point2D defaultPoint)
	{
		WriteBitDoubleWithDefault(point.X, defaultPoint.X);
		WriteBitDoubleWithDefault(point.Y, defaultPoint.Y);
	}

	/// <summary>
	/// Each coordinate is compared only with the same coordinate of the default, so every axis gets
	/// its own code.
	/// </summary>
	public void WriteBitPoint3DWithDefault(Point3D point, Point3D defaultPoint)
	{
		WriteBitDoubleWithDefault(point.X, defaultPoint.X);
		WriteBitDoubleWithDefault(point.Y, defaultPoint.Y);
		WriteBitDoubleWithDefault(point.Z, defaultPoint.Z);
	}

	public void WriteBitShort(short value)
	{
		if (tracer != null)
		{
			tracer.BeginEntry(DwgTraceKind.BitShort, value);
		}
		// 0 is code 2 with no data, 1 to 255 is code 1 plus one byte, and 256 is code 3 with no
		// data. All other values, negatives included, are code 0 plus two little-endian bytes, so
		// -1 gives FF FF.
		if (value == 0)
		{
			WriteBitCode(2);
		}
		else if (value > 0 && value < 256)
		{
			WriteBitCode(1);
			WriteByte((byte)value);
		}
		else if (value == 256)
		{
			WriteBitCode(3);
		}
		else
		{
			WriteBitCode(0);
			WriteByte((byte)value);
			WriteByte((byte)(value >> 8));
		}
		if (tracer != null)
		{
			tracer.EndEntry();
		}
	}

	/// <summary>
	/// Like WriteBitShort but without a shortcut for 256. Example: 256 is written as code 0
	/// followed by 00 01 00 00.
	/// </summary>
	public void WriteBitLong(int value)
	{
		if (tracer != null)
		{
			tracer.BeginEntry(DwgTraceKind.BitLong, value);
		}
		if (value == 0)
		{
			WriteBitCode(2);
		}
		else if (value > 0 && value < 256)
		{
			WriteBitCode(1);
			WriteByte((byte)value);
		}
		else
		{
			WriteBitCode(0);
			WriteByte((byte)value);
			WriteByte((byte)(value >> 8));
			WriteByte((byte)(value >> 16));
			WriteByte((byte)(value >> 24));
		}
		if (tracer != null)
		{
			tracer.EndEntry();
		}
	}

	/// <summary>
	/// Opens a Handle trace entry around the HandleReference entry that the inner call adds.
	/// </summary>
	public void WriteHandle(ReferenceType? referenceType, ulong handle)
	{
		if (tracer != null)
		{
			tracer.BeginEntry(DwgTraceKind.Handle, new HandleReference(referenceType, handle));
		}
		WriteHandleReference(referenceType, handle);
		if (tracer != null)
		{
			tracer.EndEntry();
		}
	}

	/// <summary>
	/// The byte is cast straight to ReferenceType, so the callback rule of the ReferenceType
	/// overload applies to it.
	/// </summary>
	public void WriteHandleReference(byte code, IDxfHandledObject handledObject)
	{
		WriteHandleReference((ReferenceType)code, handledObject);
	}

	public void WriteHandleReference(byte code, ulong handle)
	{
		WriteHandleReference(new ReferenceType?((ReferenceType)code), handle);
	}

	public void WriteSoftOwnershipReference(IDxfHandledObject handledObject)
	{
		WriteHandleReference(ReferenceType.SoftOwnershipReference, handledObject);
	}

	public void WriteHardOwnershipReference(IDxfHandledObject handledObject)
	{
		WriteHandleReference(ReferenceType.HardOwnershipReference, handledObject);
	}

	public void WriteHardPointerReference(IDxfHandledObject handledObject)
	{
		WriteHandleReference(ReferenceType.HardPointerReference, handledObject);
	}

	public void WriteSoftPointerReference(IDxfHandledObject handledObject)
	{
		WriteHandleReference(ReferenceType.SoftPointerReference, handledObject);
	}

	/// <summary>
	/// A null object is written as handle 0. After the handle is written, the callback runs only
	/// for soft or hard ownership references whose target is a DxfObject; pointer references never
	/// trigger it.
	/// </summary>
	public void WriteHandleReference(ReferenceType referenceType, IDxfHandledObject handledObject)
	{
		if (handledObject == null)
		{
			WriteHandleReference(new ReferenceType?(referenceType), 0uL);
		}
		else
		{
			WriteHandleReference(new ReferenceType?(referenceType), handledObject.Handle);
		}
		if (objectCallback != null && (referenceType == ReferenceType.SoftOwnershipReference || referenceType == ReferenceType.HardOwnershipReference) && handledObject is DxfObject dxfObject)
		{
			objectCallback(dxfObject);
		}
	}

	public void WriteHandleReference(ReferenceType? referenceType, ulong handle)
	{
		if (tracer != null)
		{
			tracer.BeginEntry(DwgTraceKind.HandleReference, new HandleReference(referenceType, handle));
		}
		EncodeHandleReference(referenceType, handle, WriteByte);
		if (tracer != null)
		{
			tracer.EndEntry();
		}
	}

	/// <summary>
	/// Writes one header byte, holding the reference code in its high nibble and the number of
	/// handle bytes in its low nibble, then those bytes most significant first. A null reference
	/// type uses the None code, and any type not listed throws. Example: handle 0x1A2B gives a low
	/// nibble of 2, then 0x1A and 0x2B.
	/// </summary>
	public static void EncodeHandleReference(ReferenceType? referenceType, ulong handle, Action<byte> output)
	{
		HandleReferenceCode code = HandleReferenceCode.None;
		if (referenceType.HasValue)
		{
			switch (referenceType.Value)
			{
			case ReferenceType.HardPointerReference:
				code = HandleReferenceCode.HardPointer;
				break;
			case ReferenceType.SoftPointerReference:
				code = HandleReferenceCode.SoftPointer;
				break;
			case ReferenceType.HardOwnershipReference:
				code = HandleReferenceCode.HardOwnership;
				break;
			case ReferenceType.SoftOwnershipReference:
				code = HandleReferenceCode.SoftOwnership;
				break;
			default:
				throw new Exception(StringLookup.GetString(66303));
			}
		}
		byte header = (byte)((byte)code << 4);
		// Handle 0 is the header byte alone, with a count of 0.
		if (handle == 0L)
		{
			output(header);
			return;
		}
		if (handle < 256)
		{
			header = (byte)(header | 1u);
			output(header);
			output((byte)handle);
			return;
		}
		if (handle < 65536)
		{
			header = (byte)(header | 2u);
			output(header);
			output((byte)(handle >> 8));
			output((byte)handle);
			return;
		}
		if (handle < 16777216)
		{
			header = (byte)(header | 3u);
			output(header);
			output((byte)(handle >> 16));
			output((byte)(handle >> 8));
			output((byte)handle);
			return;
		}
		if (handle < 4294967296L)
		{
			header = (byte)(header | 4u);
			output(header);
			output((byte)(handle >> 24));
			output((byte)(handle >> 16));
			output((byte)(handle >> 8));
			output((byte)handle);
			return;
		}
		if (handle < 1099511627776L)
		{
			header = (byte)(header | 5u);
			output(header);
			output((byte)(handle >> 32));
			output((byte)(handle >> 24));
			output((byte)(handle >> 16));
			output((byte)(handle >> 8));
			output((byte)handle);
			return;
		}
		if (handle < 281474976710656L)
		{
			header = (byte)(header | 6u);
			output(header);
			output((byte)(handle >> 40));
			output((byte)(handle >> 32));
			output((byte)(handle >> 24));
			output((byte)(handle >> 16));
			output((byte)(handle >> 8));
			output((byte)handle);
			return;
		}
		if (handle < 72057594037927936L)
		{
			header = (byte)(header | 7u);
			output(header);
			output((byte)(handle >> 48));
			output((byte)(handle >> 40));
			output((byte)(handle >> 32));
			output((byte)(handle >> 24));
			output((byte)(handle >> 16));
			output((byte)(handle >> 8));
			output((byte)handle);
			return;
		}
		header = (byte)(header | 8u);
		output(header);
		output((byte)(handle >> 56));
		output((byte)(handle >> 48));
		output((byte)(handle >> 40));
		output((byte)(handle >> 32));
		output((byte)(handle >> 24));
		output((byte)(handle >> 16));
		output((byte)(handle >> 8));
		output((byte)handle);
	}

	public void WriteDateTime(DateTime value)
	{
		if (tracer != null)
		{
			tracer.BeginEntry(DwgTraceKind.DateTime, value);
		}
		// The date is written as two BitLongs, a day number followed by milliseconds, as split by
		// DateTimeConverter.
		DateTimeConverter.GetDateComponents(value, out var julianDay, out var milliseconds);
		WriteBitLong(julianDay);
		WriteBitLong(milliseconds);
		if (tracer != null)
		{
			tracer.EndEntry();
		}
	}

	public void WriteTimeSpan(DxfTimeSpan value)
	{
		if (tracer != null)
		{
			tracer.BeginEntry(DwgTraceKind.TimeSpan, value);
		}
		WriteBitLong(value.Days);
		WriteBitLong(value.Milliseconds);
		if (tracer != null)
		{
			tracer.EndEntry();
		}
	}

	/// <summary>
	/// Stores 7 bits per byte, low bits first, with 0x80 marking that more follow; the last byte
	/// holds up to 6 bits, and 0x40 there marks a negative value. Example: -100 gives 0xE4, 0x40,
	/// while +100 gives 0xE4, 0x00 and 63 fits in a single 0x3F. The caller's buffer must hold
	/// every byte written.
	/// </summary>
	public static int EncodeSignedVarInt(int value, byte[] buffer)
	{
		int count = 0;
		if (value < 0)
		{
			value = -value;
			while (value >= 64)
			{
				buffer[count] = (byte)((value & 0x7F) | 0x80);
				count++;
				value >>= 7;
			}
			buffer[count] = (byte)(value | 0x40);
			count++;
		}
		else
		{
			while (value >= 64)
			{
				buffer[count] = (byte)((value & 0x7F) | 0x80);
				count++;
				value >>= 7;
			}
			buffer[count] = (byte)value;
			count++;
		}
		return count;
	}

	/// <summary>
	/// Uses 7 bits per byte with a 0x80 continuation flag and no sign bit. Example: 300 gives 0xAC,
	/// 0x02.
	/// </summary>
	public static int EncodeUnsignedVarInt(ulong value, byte[] buffer)
	{
		int count = 0;
		while (value >= 128)
		{
			buffer[count] = (byte)(((uint)value & 0x7Fu) | 0x80u);
			count++;
			value >>= 7;
		}
		buffer[count] = (byte)value;
		count++;
		return count;
	}

	/// <summary>
	/// The pending bits are not yet in the stream, so the stream position is the byte they will
	/// land in, and bitIndex is the offset within it.
	/// </summary>
	public long GetPositionInBits()
	{
		return stream.Position * 8 + bitIndex;
	}

	/// <summary>
	/// Returns the bit position of four zero bytes, so a 32-bit value can later be written there
	/// after SetPositionInBits.
	/// </summary>
	public long WriteLongPlaceholder()
	{
		long position = GetPositionInBits();
		WriteRawInt32(0);
		return position;
	}

	/// <summary>
	/// For an unaligned target, the byte already there is read back into pendingByte so the bits
	/// before the offset survive the next write. The position is then restored so that byte is
	/// written over. The stream must be readable and seekable, and a missing byte throws.
	/// </summary>
	public void SetPositionInBits(long bitPosition)
	{
		long bytePosition = bitPosition / 8;
		bitIndex = (int)(bitPosition % 8);
		stream.Position = bytePosition;
		if (bitIndex > 0)
		{
			int existing = stream.ReadByte();
			if (existing < 0)
			{
				throw new EndOfStreamException();
			}
			pendingByte = (byte)existing;
		}
		else
		{
			pendingByte = 0;
		}
		stream.Position = bytePosition;
	}

	/// <summary>
	/// The base writer cannot reserve bits and always throws; only a derived writer that overrides
	/// this supports it.
	/// </summary>
	public virtual void ReserveBits(long bitCount)
	{
		throw new NotSupportedException();
	}

	/// <summary>
	/// Zero is rejected with an exception before anything is written; any other value is written
	/// exactly as WriteBitShort would.
	/// </summary>
	public virtual void WriteBitShortChecked(short value)
	{
		if (tracer != null)
		{
			tracer.BeginEntry(DwgTraceKind.BitShortChecked, value);
		}
		if (value == 0)
		{
			throw new Exception($"{StringLookup.GetString(66130)}{value}{StringLookup.GetString(66125)}");
		}
		WriteBitShort(value);
		if (tracer != null)
		{
			tracer.EndEntry();
		}
	}

	/// <summary>
	/// Pads the partial byte with zero bits, which also writes it out. The position given to the
	/// tracer is therefore a multiple of 8, cast to int.
	/// </summary>
	public void Flush()
	{
		if (bitIndex > 0)
		{
			if (tracer != null)
			{
				tracer.BeginEntry(DwgTraceKind.Padding, 0);
			}
			for (int i = bitIndex; i < 8; i++)
			{
				WriteBit(false);
			}
			if (tracer != null)
			{
				tracer.EndEntry();
			}
		}
		tracer?.SetEndPosition((int)GetPositionInBits());
	}

	/// <summary>
	/// Writes the pending high bits over the byte at the current position, keeping that byte's low
	/// bits. Example: at bitIndex 3 the mask 255 &gt;&gt; 3 = 0x1F keeps its low five bits.
	/// bitIndex and pendingByte stay as they were.
	/// </summary>
	public void FlushPendingBits()
	{
		if (bitIndex > 0)
		{
			long position = stream.Position;
			byte existing = (byte)stream.ReadByte();
			byte merged = (byte)(pendingByte | (uint)(existing & (255 >> bitIndex)));
			stream.Position = position;
			stream.WriteByte(merged);
		}
	}

	private void ResetBits()
	{
		bitIndex = 0;
		pendingByte = 0;
	}

	private void WriteToStream(byte value)
	{
		stream.WriteByte(value);
	}
}
