using System.Runtime.InteropServices;

namespace QUAVIRA.Pdf.Font.Gdi.Structures;

/// <summary>
/// Fields are marshalled sequentially, so reordering, adding or retyping any field shifts every
/// later offset.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
internal struct TextMetricEx
{
    public long Height;
    public long Ascent;
    public long Descent;
    public long InternalLeading;
    public long ExternalLeading;
    public long AverageCharWidth;
    public long MaxCharWidth;
    public long Weight;
    public long Overhang;
    public long DigitizedAspectX;
    public long DigitizedAspectY;
    /// <summary>
    /// The char width here depends on CharSet.Auto, which selects the character set used for
    /// marshalling.
    /// </summary>
    public char FirstChar;
    public char LastChar;
    public char DefaultChar;
    public char BreakChar;
    public byte Italic;
    public byte Underlined;
    public byte StruckOut;
    public byte PitchAndFamily;
    public byte CharSet;
    public ulong Flags;
    public uint EmSize;
    public uint CellHeight;
    public uint AverageWidth;
}
