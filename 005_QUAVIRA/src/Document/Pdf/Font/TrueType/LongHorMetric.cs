namespace Document.Pdf.Font.TrueType;

/// <summary>
/// One record of the hmtx table: a glyph's advance width and left side bearing, in font units.
/// </summary>
internal struct LongHorMetric
{
    public ushort AdvanceWidth;

    public short LeftSideBearing;

    public LongHorMetric(ushort advanceWidth, short leftSideBearing)
    {
        AdvanceWidth = advanceWidth;
        LeftSideBearing = leftSideBearing;
    }
}
