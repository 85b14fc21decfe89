/*
 * Holds one advance width and left side bearing per glyph. Read expands the table so that every
 * glyph has a full entry, and Write emits every entry as a full pair, so the written table holds
 * Count pairs.
 */
using System.Collections.Generic;
using Document.Pdf.Font.TrueType.Entries;

namespace Document.Pdf.Font.TrueType;

internal class HorizontalMetricsEntry : TableEntry
{
    public IList<LongHorMetric> metrics;

    public int Count => metrics.Count;

    public LongHorMetric this[int index]
    {
        get
        {
            return metrics[index];
        }
        set
        {
            // Assigning through the indexer inserts at index and shifts later entries, growing the
            // list, rather than replacing an entry.
            metrics.Insert(index, value);
        }
    }

    /// <summary>
    /// This constructor leaves metrics null until Read runs.
    /// </summary>
    public HorizontalMetricsEntry(TableRecord record)
        : base(record)
    {
    }

    public HorizontalMetricsEntry(TableRecord record, int capacity)
        : base(record)
    {
        metrics = new List<LongHorMetric>(capacity);
    }

    protected internal override void Read(FontReadContext context)
    {
        FontStream stream = context.Stream;
        // Needs the horizontal header and maximum profile entries from the context, so those
        // tables must be readable before this one.
        int num = context.GetHorizontalHeaderEntry().NumberOfHMetrics;
        int glyphCount = context.GetMaxProfileEntry().NumGlyphs;
        int num2 = ((glyphCount > num) ? glyphCount : num);
        metrics = new List<LongHorMetric>(num2);
        for (int i = 0; i < num; i++)
        {
            metrics.Add(new LongHorMetric(stream.ReadUInt16(), stream.ReadInt16()));
        }

        if (num < num2)
        {
            // Glyphs past numberOfHMetrics carry only a bearing and reuse the last advance width;
            // with 3 full records and 5 glyphs, two more bearings are read.
            LongHorMetric last = metrics[metrics.Count - 1];
            for (int j = num; j < glyphCount; j++)
            {
                metrics.Add(new LongHorMetric(last.AdvanceWidth, stream.ReadInt16()));
            }
        }
    }

    protected internal override void Write(FontWriteContext context)
    {
        FontStream stream = context.Stream;
        foreach (LongHorMetric item in metrics)
        {
            stream.WriteUInt16(item.AdvanceWidth);
            stream.WriteInt16(item.LeftSideBearing);
        }
    }
}
