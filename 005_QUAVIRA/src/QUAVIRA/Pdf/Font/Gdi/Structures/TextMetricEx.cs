/*
 * Receives a font's metrics from native enumeration; field order and types must match the native
 * layout, since sequential marshalling copies fields by position.
 */
using System.Runtime.InteropServices;

namespace QUAVIRA.Pdf.Font.Gdi.Structures;

[StructLayout(LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
internal struct TextMetricEx
{
    public int Height;
    public int Ascent;
    public int Descent;
    public int InternalLeading;
    public int ExternalLeading;
    public int AverageCharWidth;
    public int MaxCharWidth;
    public int Weight;
    public int Overhang;
    public int DigitizedAspectX;
    public int DigitizedAspectY;
    /// <summary>
    /// Under CharSet.Auto these marshal as two-byte characters on Unicode platforms, which fixes
    /// the struct's size and later offsets.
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
    public uint Flags;
    public uint EmSize;
    public uint CellHeight;
    public uint AverageWidth;
}
