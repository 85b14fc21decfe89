using System.Text;

namespace Document.Pdf.Font.TrueType;

/// <summary>
/// An entry of a TrueType font's table directory: the table's four-letter tag and where the table lies in the file.
/// </summary>
internal class TableRecord
{
    public string Tag;

    public uint Offset;

    public uint Length;

    internal void Read(FontStream stream)
    {
        byte[] tag = new byte[4];
        stream.Read(tag, 0, 4);
        Tag = Encoding.ASCII.GetString(tag);
        stream.Skip(4L); // checksum
        Offset = stream.ReadUInt32();
        Length = stream.ReadUInt32();
    }
}
