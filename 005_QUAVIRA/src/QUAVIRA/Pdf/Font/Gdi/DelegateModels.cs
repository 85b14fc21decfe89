/*
 * Font-type codes and two callback signatures through which native font enumeration hands each
 * found font, with its metrics, back to managed code.
 */
using System.Runtime.InteropServices;
using QUAVIRA.Pdf.Font.Gdi.Structures;

namespace QUAVIRA.Pdf.Font.Gdi;

internal enum FontTypeKind
{
    Raster = 1,
    Device = 2,
    TrueType = 5,
    Type1 = 6,
    OpenType = 7
}

internal delegate int LogFontEnumProc([In, MarshalAs(UnmanagedType.Struct)] ref LogFontInfo logFont, [In, MarshalAs(UnmanagedType.Struct)] ref TextMetricEx textMetric, uint fontType, int lParam);

/// <summary>
/// Same shape as LogFontEnumProc, but receives the extended record that carries full name, style
/// and script strings.
/// </summary>
internal delegate int EnumLogFontExProc([In, MarshalAs(UnmanagedType.Struct)] ref EnumLogFontEx logFont, [In, MarshalAs(UnmanagedType.Struct)] ref TextMetricEx textMetric, uint fontType, int lParam);
