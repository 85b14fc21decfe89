/*
 * Read-only font metrics: vertical measures, the FirstChar to LastChar range, widths and the
 * font's IFontDescriptor.
 */
namespace QUAVIRA.Pdf.Font;

public interface IFontMetric
{
    int Ascender { get; }

    int Descender { get; }

    int CapHeight { get; }

    int FirstChar { get; }

    int LastChar { get; }

    IFontDescriptor Descriptor { get; }

    int GetWidth(ushort charIndex);

    int[] Widths { get; }
}
