using Document.Pdf.Font.TrueType.Entries;

namespace Document.Pdf.Font.TrueType;

/// <summary>
/// The maxp table: the number of glyphs in the font, followed (in version 1.0) by the maxima
/// the rasterizer needs, which are kept as they are.
/// </summary>
internal class MaxProfileEntry : TableEntry
{
    internal int version;

    internal ushort numGlyphs;

    private byte[] limits;

    public int NumGlyphs => numGlyphs;

    public MaxProfileEntry(TableRecord record)
        : base(record)
    {
    }

    protected internal override void Read(FontReadContext context)
    {
        FontStream stream = context.Stream;
        version = stream.ReadFixed();
        numGlyphs = stream.ReadUInt16();
        limits = new byte[(int)Record.Length - 6];
        stream.Read(limits, 0, limits.Length);
    }

    protected internal override void Write(FontWriteContext context)
    {
        FontStream stream = context.Stream;
        stream.WriteFixed(version);
        stream.WriteUInt16(numGlyphs);
        stream.Write(limits, 0, limits.Length);
    }
}
