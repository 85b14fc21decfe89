/*
 * Mirrors a native text-metric record field for field, so the interop marshaller can copy it into
 * a managed value during font enumeration. LayoutKind.Sequential lays the fields out in
 * declaration order, so their order and types must match the native layout.
 */
using System.Runtime.InteropServices;

namespace FontEnumTypes {
    /// <summary>
    /// Text metrics of a font, as reported during font enumeration.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    internal struct TextMetric {
        public int Height;
        public int Ascent;
        public int Descent;
        public int InternalLeading;
        public int ExternalLeading;
        public int AveCharWidth;
        public int MaxCharWidth;
        public int Weight;
        public int Overhang;
        public int DigitizedAspectX;
        public int DigitizedAspectY;
        /// <summary>
        /// With CharSet.Auto these char fields marshal as one or two bytes, depending on the
        /// platform default, and that shifts the offset of every later field.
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
        public uint SizeEm;
        public uint CellHeight;
        public uint AvgWidth;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public uint[] FontSignature;
    }
}
