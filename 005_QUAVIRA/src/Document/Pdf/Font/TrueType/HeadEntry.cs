/*
 * Reads and writes the font header table field by field in file order. Dates are stored as seconds
 * from MacEpoch and are converted to DateTime on read and back on write. Write does not echo every
 * field: it writes zero for checksumAdjustment, a fixed constant in the magicNumber slot, and 1
 * for indexToLocFormat.
 */
using System;
using Document.Pdf.Font.TrueType.Entries;

namespace Document.Pdf.Font.TrueType;

internal class HeadEntry : TableEntry
{
    internal int version;

    internal int fontRevision;

    internal uint checksumAdjustment;

    internal uint magicNumber;

    internal ushort flags;

    internal ushort unitsPerEm;

    internal DateTime Created;

    internal DateTime Modified;

    internal short xMin;

    internal short yMin;

    internal short xMax;

    internal short yMax;

    internal ushort macStyle;

    internal ushort lowestRecPpem;

    internal short fontDirectionHint;

    internal short indexToLocFormat;

    internal short glyphDataFormat;

    private static readonly DateTime MacEpoch = new DateTime(1904, 1, 1, 0, 0, 0);

    /// <summary>
    /// indexToLocFormat 0 means the location table stores halved 16-bit offsets;
    /// IndexToLocationEntry.Read checks this property.
    /// </summary>
    public bool UsesShortOffsets => indexToLocFormat == 0;

    public HeadEntry(TableRecord record)
        : base(record)
    {
    }

    protected internal override void Read(FontReadContext context)
    {
        FontStream stream = context.Stream;
        version = stream.ReadFixed();
        fontRevision = stream.ReadFixed();
        checksumAdjustment = stream.ReadUInt32();
        magicNumber = stream.ReadUInt32();
        flags = stream.ReadUInt16();
        unitsPerEm = stream.ReadUInt16();
        this.Created = FromMacTime(stream.ReadLongDateTime());
        this.Modified = FromMacTime(stream.ReadLongDateTime());
        xMin = stream.ReadInt16();
        yMin = stream.ReadInt16();
        xMax = stream.ReadInt16();
        yMax = stream.ReadInt16();
        macStyle = stream.ReadUInt16();
        lowestRecPpem = stream.ReadUInt16();
        fontDirectionHint = stream.ReadInt16();
        indexToLocFormat = stream.ReadInt16();
        glyphDataFormat = stream.ReadInt16();
    }

    /// <summary>
    /// Second counts out of range make AddSeconds throw, and the catch falls back to MacEpoch
    /// instead of failing the whole read; for example, 86400 seconds gives one day after the epoch.
    /// </summary>
    private static DateTime FromMacTime(long seconds)
    {
        DateTime dateTime;
        try
        {
            dateTime = new DateTime(MacEpoch.Ticks);
            dateTime = dateTime.AddSeconds(seconds);
        }
        catch
        {
            dateTime = MacEpoch;
        }

        return dateTime;
    }

    protected internal override void Write(FontWriteContext context)
    {
        FontStream stream = context.Stream;
        stream.WriteFixed(version);
        stream.WriteFixed(fontRevision);
        // The checksum adjustment is written as zero rather than as the value that was read.
        stream.WriteUInt32(0u);
        stream.WriteUInt32(1594834165u);
        stream.WriteUInt16(flags);
        stream.WriteUInt16(unitsPerEm);
        // TotalSeconds is truncated to whole seconds, so any sub-second part of Created is
        // dropped.
        stream.WriteLongDateTime((long)(Created - MacEpoch).TotalSeconds);
        stream.WriteLongDateTime((long)(Modified - MacEpoch).TotalSeconds);
        stream.WriteInt16(xMin);
        stream.WriteInt16(yMin);
        stream.WriteInt16(xMax);
        stream.WriteInt16(yMax);
        stream.WriteUInt16(macStyle);
        stream.WriteUInt16(lowestRecPpem);
        stream.WriteInt16(fontDirectionHint);
        // Writing 1 matches IndexToLocationEntry.Write, which always emits 32-bit offsets.
        stream.WriteInt16(1);
        stream.WriteInt16(glyphDataFormat);
    }
}
