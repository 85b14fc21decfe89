/*
 * Reads kerning pairs from the kerning table and cannot write them back. Read walks the subtables,
 * keeps the pairs from a horizontal, non-minimum, format-0 subtable, and skips every other
 * subtable by its length.
 */
using System;
using Document.Pdf.Font.TrueType.Entries;

namespace Document.Pdf.Font.TrueType;

internal class KerningEntry : TableEntry
{
    private const int HorizontalCoverage = 1;

    private const int MinimumCoverage = 2;

    private bool hasKerningPairs;

    private KerningPairCollection kerningPairs;

    public bool HasKerningPairs => hasKerningPairs;

    public KerningPairCollection KerningPairs => kerningPairs;

    public KerningEntry(TableRecord record)
        : base(record)
    {
    }

    protected internal override void Read(FontReadContext context)
    {
        FontStream stream = context.Stream;
        stream.Skip(2L);
        ushort num = stream.ReadUInt16();
        for (int i = 0; i < num; i++)
        {
            stream.Skip(2L);
            ushort num2 = stream.ReadUInt16();
            ushort num3 = stream.ReadUInt16();
            // Coverage bit 0 set, bit 1 clear and a zero high byte (the format) select a pairs
            // subtable; a later matching subtable replaces an earlier one's pairs.
            if ((num3 & 1) == 1 && (num3 & 2) == 0 && (num3 >> 8) == 0)
            {
                int num4 = stream.ReadUInt16();
                hasKerningPairs = true;
                kerningPairs = new KerningPairCollection(num4);
                // Skips the three 16-bit search fields that follow the pair count.
                stream.Skip(6L);
                for (int j = 0; j < num4; j++)
                {
                    kerningPairs.Add(stream.ReadUInt16(), stream.ReadUInt16(), stream.ReadFWord());
                }
            }
            else
            {
                // The 6 header bytes (version, length, coverage) are already consumed, so a length
                // of 20 skips 14 bytes.
                stream.Skip(num2 - 6);
            }
        }
    }

    protected internal override void Write(FontWriteContext context)
    {
        // Writing is not supported and always throws InvalidOperationException.
        throw new InvalidOperationException(StringDecoder.DecodeString(29636));
    }
}
