using System.Collections.Generic;
using System.IO;

namespace Document.Pdf.Font.TrueType;

/// <summary>
/// Reads a TrueType font file: its table directory on construction, then each table the first
/// time it is asked for. Tables read here are cached, so the entries that need another table's
/// values (hmtx needs hhea and maxp, loca needs head and maxp) find them through the context.
/// </summary>
internal class FontReadContext
{
    private readonly FontStream stream;

    private readonly Dictionary<string, TableRecord> records = new Dictionary<string, TableRecord>();

    private readonly Dictionary<string, TableEntry> entries = new Dictionary<string, TableEntry>();

    public FontReadContext(Stream fontData)
    {
        stream = new FontStream(fontData);
        // Offset table: sfnt version, table count, then three search fields.
        stream.ReadFixed();
        ushort numTables = stream.ReadUInt16();
        stream.Skip(6L);
        for (int i = 0; i < numTables; i++)
        {
            TableRecord record = new TableRecord();
            record.Read(stream);
            records[record.Tag] = record;
        }
    }

    public FontStream Stream => stream;

    /// <summary>
    /// Returns null when the font has no table of that tag.
    /// </summary>
    public TableRecord GetTableRecord(string tag)
    {
        records.TryGetValue(tag, out TableRecord record);
        return record;
    }

    public HeadEntry GetHeadEntry() => GetEntry("head", record => new HeadEntry(record));

    public HorizontalHeaderEntry GetHorizontalHeaderEntry() => GetEntry("hhea", record => new HorizontalHeaderEntry(record));

    public MaxProfileEntry GetMaxProfileEntry() => GetEntry("maxp", record => new MaxProfileEntry(record));

    /// <summary>
    /// Reads the table at its offset, leaving the stream where it was. A font without the table
    /// gives null.
    /// </summary>
    private T GetEntry<T>(string tag, System.Func<TableRecord, T> create) where T : TableEntry
    {
        if (entries.TryGetValue(tag, out TableEntry cached))
            return (T)cached;
        TableRecord record = GetTableRecord(tag);
        if (record == null)
            return null;
        T entry = create(record);
        entries[tag] = entry;
        stream.PushPosition();
        stream.Position = record.Offset;
        entry.Read(this);
        stream.PopPosition();
        return entry;
    }
}
