using System.Runtime.InteropServices;
using QUAVIRA.Pdf.Font.Gdi.Structures;
using FontEnumTypes;

namespace FontEnumeration {
    /// <summary>
    /// Callback invoked for each font style found during font family enumeration.
    /// </summary>
    internal delegate int FontEnumProc([MarshalAs(UnmanagedType.Struct)] ref TextMetricEx lpelf, [MarshalAs(UnmanagedType.Struct)] ref TextMetric lpntm, uint fontType, int lParam);
}
