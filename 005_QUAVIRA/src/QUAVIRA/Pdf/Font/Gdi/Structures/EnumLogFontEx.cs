/*
 * Mirrors a native font record for marshalling: a LogFont followed by fixed-width name, style and
 * script strings of 64, 32 and 32 characters.
 */
using System.Runtime.InteropServices;

namespace QUAVIRA.Pdf.Font.Gdi.Structures;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
internal struct EnumLogFontEx
{
    public LogFont LogFontData;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
    public string FullName;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
    public string Style;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
    public string Script;
}
