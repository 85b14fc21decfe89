/*
 * Base for every parsed font table. It keeps the TableRecord that locates the table, forwards Tag
 * and Offset to that record, and requires subclasses to read from and write to a font stream
 * context.
 */
using QUAVIRA;
using Document.Pdf.Font.TrueType.Entries;

namespace Document.Pdf.Font.TrueType;

internal abstract class TableEntry
{
    private TableRecord record;

    public TableRecord Record
    {
        get
        {
            return record;
        }
        set
        {
            record = value;
        }
    }

    public string Tag => record.Tag;

    public uint Offset => record.Offset;

    protected TableEntry(TableRecord record)
    {
        this.record = record;
    }

    protected internal abstract void Read(FontReadContext context);

    protected internal abstract void Write(FontWriteContext context);
}
