using System.Collections.Generic;

namespace Document.Pdf.Font.TrueType;

/// <summary>
/// Kerning values in font units, keyed by the left glyph index in the high 16 bits and the right
/// glyph index in the low 16 bits.
/// </summary>
internal class KerningPairCollection : Dictionary<uint, short>
{
    public KerningPairCollection(int capacity)
        : base(capacity)
    {
    }

    public void Add(ushort left, ushort right, short value)
    {
        this[((uint)left << 16) | right] = value;
    }
}
