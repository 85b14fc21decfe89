namespace Document.Pdf.Font.TrueType;

/// <summary>
/// The font part's message strings, kept in a resource of the assembly and looked up by id, as
/// StringLookup does. This build ships no such resource, so the first lookup fails.
/// </summary>
internal static class StringDecoder
{
    /// <summary>
    /// Loaded once, on the first DecodeString call.
    /// </summary>
    private static readonly StringTable.ResourceStringTable table = new StringTable.ResourceStringTable(typeof(StringDecoder).FullName);

    public static string DecodeString(int id)
    {
        return table.Find(id);
    }
}
