using System.IO;

namespace Document.Pdf.Font.TrueType;

/// <summary>
/// Where the tables of a TrueType font are written to.
/// </summary>
internal class FontWriteContext
{
    private readonly FontStream stream;

    public FontWriteContext(Stream output)
    {
        stream = new FontStream(output);
    }

    public FontStream Stream => stream;
}
