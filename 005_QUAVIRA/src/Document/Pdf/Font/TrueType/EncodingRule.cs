namespace Document.Pdf.Font.TrueType;

/// <summary>
/// A preference among a cmap table's encoding records: a platform and encoding, optionally
/// widened to a range of encodings (0 to 3 for Unicode with new EncodingRule(0, 0, 3)).
/// </summary>
internal class EncodingRule
{
    private readonly ushort platformId;

    private readonly ushort firstEncodingId;

    private readonly ushort lastEncodingId;

    public EncodingRule(ushort platformId, ushort encodingId)
        : this(platformId, encodingId, encodingId)
    {
    }

    public EncodingRule(ushort platformId, ushort firstEncodingId, ushort lastEncodingId)
    {
        this.platformId = platformId;
        this.firstEncodingId = firstEncodingId;
        this.lastEncodingId = lastEncodingId;
    }

    public bool Matches(EncodingRecord record)
    {
        return record.PlatformId == platformId && record.EncodingId >= firstEncodingId && record.EncodingId <= lastEncodingId;
    }
}
