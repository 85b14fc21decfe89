namespace Document.Pdf.Font.TrueType;

/// <summary>
/// The font part's message strings, looked up by id in the one hidden string table of the
/// assembly, <see cref="StringLookup"/>'s. This build ships no such resource, so the first lookup
/// fails.
/// </summary>
internal static class StringDecoder
{
    public static string DecodeString(int id)
    {
        return StringLookup.GetString(id);
    }
}
