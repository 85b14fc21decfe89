/*
 * Keeps a table's bytes unparsed: Read copies Record.Length bytes into data, and Write emits them
 * unchanged.
 */
using Document.Pdf.Font.TrueType.Entries;

namespace Document.Pdf.Font.TrueType;

internal class RawTableEntry : TableEntry
{
    private byte[] data;

    public RawTableEntry(TableRecord record)
        : base(record)
    {
    }

    protected internal override void Read(FontReadContext context)
    {
        data = new byte[(int)Record.Length];
        context.Stream.Read(data, 0, data.Length);
    }

    protected internal override void Write(FontWriteContext context)
    {
        context.Stream.Write(data, 0, data.Length);
    }
}
