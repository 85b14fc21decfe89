/*
 * Reads and writes the horizontal header table field by field in file order. It keeps metrics such
 * as ascender and descender, plus the count of full horizontal metric records.
 * HorizontalMetricsEntry.Read uses NumberOfHMetrics to split its input into full pairs and
 * bearing-only entries, so this table has to be readable first.
 */
using System;
using Document.Pdf.Font.TrueType.Entries;

namespace Document.Pdf.Font.TrueType;

internal class HorizontalHeaderEntry : TableEntry
{
    internal int version;

    internal short ascender;

    internal short descender;

    internal short lineGap;

    internal ushort advanceWidthMax;

    internal short minLeftSideBearing;

    internal short minRightSideBearing;

    internal short xMaxExtent;

    internal short caretSlopeRise;

    internal short caretSlopeRun;

    internal short caretOffset;

    internal short metricDataFormat;

    internal ushort numberOfHMetrics;

    public int NumberOfHMetrics
    {
        get
        {
            return numberOfHMetrics;
        }
        set
        {
            // Convert.ToUInt16 throws OverflowException for values outside 0 to 65535, such as
            // 70000 or -1, instead of truncating them.
            numberOfHMetrics = Convert.ToUInt16(value);
        }
    }

    public HorizontalHeaderEntry(TableRecord record)
        : base(record)
    {
    }

    protected internal override void Read(FontReadContext context)
    {
        FontStream stream = context.Stream;
        version = stream.ReadFixed();
        ascender = stream.ReadFWord();
        descender = stream.ReadFWord();
        lineGap = stream.ReadFWord();
        advanceWidthMax = stream.ReadUFWord();
        minLeftSideBearing = stream.ReadFWord();
        minRightSideBearing = stream.ReadFWord();
        xMaxExtent = stream.ReadFWord();
        caretSlopeRise = stream.ReadInt16();
        caretSlopeRun = stream.ReadInt16();
        caretOffset = stream.ReadInt16();
        // Four reserved 16-bit fields are read and discarded; Write emits zeros in their place.
        stream.ReadInt16();
        stream.ReadInt16();
        stream.ReadInt16();
        stream.ReadInt16();
        metricDataFormat = stream.ReadInt16();
        // Number of full advance-and-bearing records at the start of the horizontal metrics table.
        numberOfHMetrics = stream.ReadUInt16();
    }

    protected internal override void Write(FontWriteContext context)
    {
        FontStream stream = context.Stream;
        stream.WriteFixed(version);
        stream.WriteFWord(ascender);
        stream.WriteFWord(descender);
        stream.WriteFWord(lineGap);
        stream.WriteUFWord(advanceWidthMax);
        stream.WriteFWord(minLeftSideBearing);
        stream.WriteFWord(minRightSideBearing);
        stream.WriteFWord(xMaxExtent);
        stream.WriteInt16(caretSlopeRise);
        stream.WriteInt16(caretSlopeRun);
        stream.WriteInt16(caretOffset);
        stream.WriteInt16(0);
        stream.WriteInt16(0);
        stream.WriteInt16(0);
        stream.WriteInt16(0);
        stream.WriteInt16(metricDataFormat);
        stream.WriteUInt16(numberOfHMetrics);
    }
}
