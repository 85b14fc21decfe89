/*
 * Parses the character-to-glyph mapping table header, picks one encoding record and loads only
 * that record's subtable for lookups. Read collects every encoding record and ranks each against
 * Rules. It keeps the lowest-ranked record and reads its subtable from tableStart plus the
 * record's offset, reusing any subtable already cached under the same offset. MapCharacter
 * forwards to that chosen record, so it depends on Read having run on a table with at least one
 * record. Write re-emits only the header and the records.
 */
using System;
using System.Collections.Generic;
using Document.Pdf.Font.TrueType.Entries;
using QUAVIRA.Text;

namespace Document.Pdf.Font.TrueType;

internal class CmapEntry : TableEntry
{
    private ushort version;

    private ushort numTables;

    private readonly List<EncodingRecord> encodingRecords = new List<EncodingRecord>();

    private readonly List<global::System.Collections.Generic.KeyValuePair<int, CmapSubtable>> subtableCache = new List<global::System.Collections.Generic.KeyValuePair<int, CmapSubtable>>();

    private EncodingRecord bestRecord;

    public ushort Version => version;

    public ushort NumTables => numTables;

    public List<EncodingRecord> EncodingRecords => encodingRecords;

    public List<global::System.Collections.Generic.KeyValuePair<int, CmapSubtable>> SubtableCache => subtableCache;

    public EncodingRecord BestRecord => bestRecord;

    /// <summary>
    /// Priority list: a record's rank is the index of the first rule it matches, so earlier rules
    /// win, and a record matching none gets int.MaxValue.
    /// </summary>
    private static readonly EncodingRule[] Rules = new EncodingRule[4]
    {
        new EncodingRule(0, 4),
        new EncodingRule(0, 0, 3),
        new EncodingRule(3, 1),
        new EncodingRule(3, 0)
    };

    public CmapEntry(TableRecord record)
        : base(record)
    {
    }

    protected internal override void Read(FontReadContext context)
    {
        FontStream stream = context.Stream;
        // Subtable offsets in the encoding records are relative to this position, the start of the
        // table.
        long tableStart = stream.Position;
        version = stream.ReadUInt16();
        numTables = stream.ReadUInt16();
        for (int i = 0; i < numTables; i++)
        {
            EncodingRecord record = new EncodingRecord();
            record.Read(context, tableStart);
            encodingRecords.Add(record);
        }

        if (numTables > 0)
        {
            bestRecord = encodingRecords[0];
            int bestRank = bestRecord.MatchRuleIndex(Rules);
            for (int i = 1; i < numTables; i++)
            {
                EncodingRecord candidate = encodingRecords[i];
                int rank = candidate.MatchRuleIndex(Rules);
                // Strict less-than keeps the earliest record on ties, so when no record matches
                // any rule the first record is the one chosen.
                if (rank < bestRank)
                {
                    bestRank = rank;
                    bestRecord = candidate;
                }
            }

            // The cache is keyed by offset, so records that point at the same subtable reuse one
            // parsed instance.
            bestRecord.Subtable = FindSubtable(bestRecord.SubtableOffset);
            if (bestRecord.Subtable == null)
            {
                // The stream moves to tableStart + offset between PushPosition and PopPosition;
                // for example, a table starting at 1000 with offset 12 reads its subtable from
                // 1012.
                stream.PushPosition();
                stream.Position = tableStart + bestRecord.SubtableOffset;
                bestRecord.Subtable = CmapSubtable.ReadSubtable(stream);
                subtableCache.Add(new global::System.Collections.Generic.KeyValuePair<int, CmapSubtable>(bestRecord.SubtableOffset, bestRecord.Subtable));
                stream.PopPosition();
            }
        }
    }

    public int MapCharacter(char c)
    {
        return bestRecord.MapCharacter(c);
    }

    public CmapSubtable FindSubtable(int offset)
    {
        for (int i = 0; i < subtableCache.Count; i++)
        {
            if (subtableCache[i].Key == offset)
            {
                return subtableCache[i].Value;
            }
        }

        return null;
    }

    protected internal override void Write(FontWriteContext context)
    {
        FontStream stream = context.Stream;
        stream.WriteUInt16(version);
        stream.WriteUInt16(numTables);
        // The count is written before the records, so it must agree with the list; a mismatch
        // throws after the header has already been written.
        if (numTables != encodingRecords.Count)
        {
            throw new global::System.Exception(
                StringDecoder.DecodeString(29340));
        }

        for (int i = 0; i < numTables; i++)
        {
            encodingRecords[i].Write(context);
        }
    }
}
