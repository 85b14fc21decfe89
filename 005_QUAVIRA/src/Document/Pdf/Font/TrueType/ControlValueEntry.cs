/*
 * Holds a table of signed 16-bit values. Read sizes the array as Record.Length / 2, so an odd
 * trailing byte is ignored, and reads each value as an FWord; Write emits them back in the same
 * order.
 */
using Document.Pdf.Font.TrueType.Entries;

namespace Document.Pdf.Font.TrueType;

internal class ControlValueEntry : TableEntry
{
    private short[] values;

    public int Count => values.Length;

    public ControlValueEntry(TableRecord record)
        : base(record)
    {
    }

    protected internal override void Read(FontReadContext context)
    {
        values = new short[(int)(Record.Length / 2u)];
        for (int i = 0; i < values.Length; i++)
        {
            values[i] = context.Stream.ReadFWord();
        }
    }

    protected internal override void Write(FontWriteContext context)
    {
        short[] array = values;
        foreach (short value in array)
        {
            context.Stream.WriteFWord(value);
        }
    }
}
