/*
 * Holds glyph data offsets, one per glyph plus a final end offset. Read decodes short or long
 * offsets according to the header entry, and Write always emits 32-bit offsets.
 */
using System.Collections.Generic;
using Document.Pdf.Font.TrueType.Entries;

namespace Document.Pdf.Font.TrueType;

internal class IndexToLocationEntry : TableEntry
{
    private IList<uint> offsets;

    public void Clear()
    {
        offsets.Clear();
    }

    public void Add(uint offset)
    {
        offsets.Add(offset);
    }

    public int Count => offsets.Count;

    public uint this[int index]
    {
        get
        {
            return offsets[index];
        }
        set
        {
            // Assigning through the indexer inserts at index and shifts later offsets, rather than
            // replacing an entry.
            offsets.Insert(index, value);
        }
    }

    public IndexToLocationEntry(TableRecord record)
        : base(record)
    {
    }

    public IndexToLocationEntry(TableRecord record, int capacity)
        : base(record)
    {
        offsets = new List<uint>(capacity);
    }

    protected internal override void Read(FontReadContext context)
    {
        FontStream stream = context.Stream;
        bool usesShortOffsets = context.GetHeadEntry().UsesShortOffsets;
        // There are NumGlyphs + 1 entries because the last offset marks where the final glyph
        // ends.
        int num = context.GetMaxProfileEntry().NumGlyphs + 1;
        offsets = new List<uint>(num);
        for (int i = 0; i < num; i++)
        {
            // Short offsets store half the byte offset, so the value is doubled: 0x0100 becomes
            // 512.
            offsets.Insert(i, usesShortOffsets ? ((uint)(stream.ReadUInt16() << 1)) : stream.ReadUInt32());
        }
    }

    protected internal override void Write(FontWriteContext context)
    {
        foreach (uint offset in this.offsets)
        {
            context.Stream.WriteUInt32(offset);
        }
    }
}
