/*
 * Read-only font description: flags, FontBBox, italic angle, StemV, embedding and subsetting
 * checks, raw font bytes and GdiKerningPairs data.
 */
using QUAVIRA.Pdf.Font.Gdi;

namespace QUAVIRA.Pdf.Font;

public interface IFontDescriptor
{
    int Flags { get; }

    int[] FontBBox { get; }

    int ItalicAngle { get; }

    int StemV { get; }

    bool HasKerningInfo { get; }

    bool IsEmbeddable { get; }

    bool IsSubsettable { get; }

    byte[] FontData { get; }

    GdiKerningPairs KerningInfo { get; }
}
