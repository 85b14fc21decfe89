using System.Runtime.InteropServices;

namespace FontEnumTypes {
    /// <summary>
    /// Text metrics of a font, as reported during font enumeration.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    internal struct TextMetric {
        /// <summary>
        /// Fields are marshalled in this declared order, so reordering, adding or removing a field
        /// changes the layout GDI fills in.
        /// </summary>
        public long Height;
        public long Ascent;
        public long Descent;
        public long InternalLeading;
        public long ExternalLeading;
        public long AveCharWidth;
        public long MaxCharWidth;
        public long Weight;
        public long Overhang;
        public long DigitizedAspectX;
        public long DigitizedAspectY;
        public char FirstChar;
        public char LastChar;
        public char DefaultChar;
        public char BreakChar;
        public byte Italic;
        public byte Underlined;
        public byte StruckOut;
        public byte PitchAndFamily;
        public byte CharSet;
        /// <summary>
        /// The layout must match the native structure exactly, or the values read after the
        /// callback are misaligned.
        /// </summary>
        public ulong FontSignature;
        public uint Flags;
        public uint SizeEm;
        public uint CellHeight;
    }
}
