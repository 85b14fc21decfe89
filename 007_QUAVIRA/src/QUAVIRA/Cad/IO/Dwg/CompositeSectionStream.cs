/*
 * Presents one object's data as a single bit reader, while reading from up to three streams: the
 * main data reader, a string reader placed at the end of the data, and an optional handle reader
 * placed just past that. CreateSections builds the two extra readers over fresh paged streams on
 * the same base stream and adds their streams to the caller's disposables list, so the caller owns
 * their disposal. Afterwards most reads and all positioning go to the primary, ReadTextString and
 * ReadCodePageString go to the secondary, and the ReadHandleReference overloads go to the
 * tertiary. Changes to the encoding and the modified flag are pushed to every reader that exists.
 */
namespace QUAVIRA.Cad.IO.Dwg;

using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.IO;
using QUAVIRA.Math;

/// <summary>
/// CreateSections passes null as the tertiary when no handle reader is requested, so the
/// ReadHandleReference overloads need a composite built with one.
/// </summary>
internal class CompositeSectionStream : DwgBitReader {
    private readonly DwgBitReader primary;
    private readonly DwgBitReader secondary;
    private readonly DwgBitReader tertiary;

    public CompositeSectionStream(DwgBitReader primary, DwgBitReader secondary, DwgBitReader tertiary) {
        this.primary = primary;
        this.secondary = secondary;
        this.tertiary = tertiary;
    }

    public DwgBitReader Primary {
        get {
            return this.primary;
        }
    }

    public DwgBitReader Secondary {
        get {
            return this.secondary;
        }
    }

    public DwgBitReader Tertiary {
        get {
            return this.tertiary;
        }
    }

    /// <summary>
    /// The size is read as a raw 32-bit value right after the start is taken, and it is added to a
    /// bit position, so it counts bits from before the size field. Example: start 1000 and size 500
    /// give an end of 1499; the string reader is advanced with that end and the handle reader is
    /// set to bit 1500. The data reader itself becomes the primary and is left just past the size
    /// field.
    /// </summary>
    public static CompositeSectionStream CreateSections(DxfVersion version, DwgReader reader, DwgBitReader dataReader, bool createHandleReader, IList<IDisposable> disposables) {
        long startPosition = dataReader.GetBitPosition();
        int size = dataReader.ReadRawInt32();
        long endPosition = (startPosition + size) - 1L;
        // Each extra reader gets its own paged stream object over the whole base stream, sharing
        // the reader's page cache, so its position is kept apart from the primary's.
        DwgBitReader stringReader = DwgPrimitiveReader.Create(version, reader, StreamHelpers.CreatePagedStream(dataReader.BaseStream, dataReader.BaseStream.Length, reader.MemoryPageCache), false);
        stringReader.AdvancePosition(endPosition);
        // The streams are added to the caller's list rather than disposed here, because the
        // readers are still used after this call returns.
        IDisposable stringStream = stringReader.BaseStream;
        disposables.Add(stringStream);
        DwgBitReader handleReader = null;
        if (createHandleReader) {
            handleReader = DwgPrimitiveReader.Create(version, reader, StreamHelpers.CreatePagedStream(dataReader.BaseStream, dataReader.BaseStream.Length, reader.MemoryPageCache), false);
            handleReader.SetPosition(endPosition + 1L);
            IDisposable handleStream = handleReader.BaseStream;
            disposables.Add(handleStream);
        }

        return new CompositeSectionStream(dataReader, stringReader, handleReader);
    }

    /// <summary>
    /// The composite cannot write; any call throws NotSupportedException.
    /// </summary>
    public void WriteFromStream(Stream stream, uint length) => throw new NotSupportedException();

    /// <summary>
    /// The getter reports only the primary's flag; the setter gives every reader the same value and
    /// skips the tertiary when it is null.
    /// </summary>
    public bool IsModified {
        get {
            return this.primary.IsModified;
        }
        set {
            this.primary.IsModified = value;
            this.secondary.IsModified = value;
            if (this.tertiary != null) {
                this.tertiary.IsModified = value;
            }
        }
    }

    public void SetName(string name) => this.primary.SetName(name);

    /// <summary>
    /// Works like IsModified: it is read from the primary and set on all readers, so strings
    /// decoded by the secondary use the same encoding as the primary.
    /// </summary>
    public Encoding TextEncoding {
        get {
            return this.primary.TextEncoding;
        }
        set {
            this.primary.TextEncoding = value;
            this.secondary.TextEncoding = value;
            if (this.tertiary != null) {
                this.tertiary.TextEncoding = value;
            }
        }
    }

    public long GetBitPosition() => this.primary.GetBitPosition();

    public bool ReadBit() => this.primary.ReadBit();

    public short ReadInt16() => this.primary.ReadInt16();

    public double ReadDouble() => this.primary.ReadDouble();

    public Vector3D ReadVector3D() => this.primary.ReadVector3D();

    public Vector3D ReadNormal() => this.primary.ReadNormal();

    public int ReadInt32() => this.primary.ReadInt32();

    public long ReadInt64() => this.primary.ReadInt64();

    public byte ReadByte() => this.primary.ReadByte();

    public short ReadBitShort() => this.primary.ReadBitShort();

    public bool ReadBoolean() => this.primary.ReadBoolean();

    public Color ReadColor() => this.primary.ReadColor();

    public double ReadBitDouble() => this.primary.ReadBitDouble();

    public byte ReadRawByte() => this.primary.ReadRawByte();

    public byte[] ReadBytes(int count) => this.primary.ReadBytes(count);

    public void ReadBytes(byte[] buffer, int offset, int count, bool flag) => this.primary.ReadBytes(buffer, offset, count, flag);

    public void ReadBytes(int count, PagedMemoryStream target) => this.primary.ReadBytes(count, target);

    public uint ReadUInt32From(PagedMemoryStream stream) => this.primary.ReadUInt32From(stream);

    public Color ReadColorFrom(DwgBitReader reader) => this.primary.ReadColorFrom(reader);

    /// <summary>
    /// The parameterless color reads pass the secondary to the primary's overload, so whatever that
    /// overload reads through its reader argument comes from the string stream.
    /// </summary>
    public Color ReadColorFrom() => this.primary.ReadColorFrom(this.secondary);

    public Color ReadTrueColor(DwgBitReader reader) => this.primary.ReadTrueColor(reader);

    public Color ReadTrueColor() => this.primary.ReadTrueColor(this.secondary);

    public void ReadColorAndTransparency(
      out EntityColor color,
      out Transparency transparency,
      out bool hasTransparency) {
        this.primary.ReadColorAndTransparency(out color, out transparency, out hasTransparency);
    }

    public System.DateTime ReadDateTime() => this.primary.ReadDateTime();

    public double ReadDoubleWithDefault(double defaultValue) => this.primary.ReadDoubleWithDefault(defaultValue);

    public string ReadString() => this.primary.ReadString();

    /// <summary>
    /// This reads a handle from the primary data stream with the flag false, not from the handle
    /// stream as the ReadHandleReference overloads below do.
    /// </summary>
    public ulong ReadHandle() => this.primary.ReadHandleReference(false);

    public int ReadBitLong() => this.primary.ReadBitLong();

    public Point2D ReadPoint2D() => this.primary.ReadPoint2D();

    public Point2D ReadPoint2DWithDefault(Point2D defaultValue) => this.primary.ReadPoint2DWithDefault(defaultValue);

    public Point2D ReadRawPoint2D() => this.primary.ReadRawPoint2D();

    public Point3D ReadPoint3D() => this.primary.ReadPoint3D();

    public Point3D ReadPoint3DWithDefault(Point3D defaultValue) => this.primary.ReadPoint3DWithDefault(defaultValue);

    public Point3D ReadRawPoint3D() => this.primary.ReadRawPoint3D();

    public double ReadRawDouble() => this.primary.ReadRawDouble();

    public int ReadRawInt32() => this.primary.ReadRawInt32();

    public uint ReadRawUInt32() => this.primary.ReadRawUInt32();

    public ulong ReadRawUInt64() => this.primary.ReadRawUInt64();

    public short ReadRawShort() => this.primary.ReadRawShort();

    public ulong ReadUInt64() => this.primary.ReadUInt64();

    public ulong ReadHandleValue() => this.primary.ReadHandleValue();

    public DxfTimeSpan ReadTimeSpan() => this.primary.ReadTimeSpan();

    public Vector2D ReadVector2D() => this.primary.ReadVector2D();

    public Vector2D ReadRawVector2D() => this.primary.ReadRawVector2D();

    public Vector3D ReadRawVector3D() => this.primary.ReadRawVector3D();

    public short ReadRawInt16() => this.primary.ReadRawInt16();

    public void SkipBytes(int count) => this.primary.SkipBytes(count);

    public void ResetShift() => this.primary.ResetShift();

    /// <summary>
    /// Only these text reads use the secondary; ReadString above still reads from the primary.
    /// </summary>
    public string ReadTextString() => this.secondary.ReadTextString();

    /// <summary>
    /// Handle references come from the tertiary, so these calls need a composite that was created
    /// with a handle reader.
    /// </summary>
    public ulong ReadHandleReference(bool flag) => this.tertiary.ReadHandleReference(flag);

    public ulong ReadHandleReference(ulong ownerHandle, bool flag) => this.tertiary.ReadHandleReference(ownerHandle, flag);

    public ulong ReadHandleReference(
      ulong ownerHandle,
      bool flag,
      out ReferenceType referenceType) {
        return this.tertiary.ReadHandleReference(ownerHandle, flag, out referenceType);
    }

    /// <summary>
    /// BaseStream, Position, DataEnd, BitIndex and the positioning methods below act only on the
    /// primary; the string and handle readers keep their own positions.
    /// </summary>
    public Stream BaseStream => this.primary.BaseStream;

    public long Position {
        get {
            return this.primary.Position;
        }
        set {
            this.primary.Position = value;
        }
    }

    public uint DataEnd {
        set {
            this.primary.DataEnd = value;
        }
    }

    public int BitIndex => this.primary.BitIndex;

    public void SetPosition(long bitPosition) => this.primary.SetPosition(bitPosition);

    public long AdvancePosition(long endBitPosition) => this.primary.AdvancePosition(endBitPosition);

    public byte ReadBitPair() => this.primary.ReadBitPair();

    public double ReadThickness() => this.primary.ReadThickness();

    /// <summary>
    /// Texts with a raw length come from the string stream too.
    /// </summary>
    public string ReadCodePageString() => this.secondary.ReadCodePageString();
}
