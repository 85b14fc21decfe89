using System.Security;
using FWuRwUd8orZsiTYGNE;
using xOCVaPRU8UvsFnRnjrw;

namespace BT2ZukGR7QPC2Ybrn21 {
    /// <summary>
    /// Represents a range of character codes whose glyph indices are looked up in a font.
    /// </summary>
    [SecuritySafeCritical]
    internal class CodeRange {
        /// <summary>
        /// Create a code range.
        /// </summary>
        /// <param name="fontSource">Identifies the font this range belongs to.</param>
        /// <param name="st">The start of the range (which gets the first character code).</param>
        /// <param name="en">The end of the range (which gets the last character code).</param>
        public CodeRange(FontSource fontSource, ushort st, ushort en) {
            // An equal start and end is allowed and gives a one-character range.
            if (st > en) {
                throw new System.ArgumentException("Start of range greater than end of range");
            }
            _fontSource = fontSource;
            _start = st;
            _end = en;
        }

        /// <summary>
        /// Get the glyph index for c according to this code range.
        /// </summary>
        /// <param name="c">Character.</param>
        /// <returns>Glyph index for c.</returns>
        public ushort GetWidth(char c) {
            // Glyph indices are fetched from GDI once, on first lookup, and reused afterwards.
            if (_charCodes == null) {
                string chars = GetChars();
                _charCodes = new ushort[chars.Length];
                // The final 0 flag asks GDI for no special marking of missing glyphs, so absent
                // characters get whatever index GDI reports for them.
                GdiInterop.GetGlyphIndices(_fontSource.GetDeviceContext(), chars, chars.Length, _charCodes, 0u);
            }
            // The subtraction wraps through ushort, so a character below the start becomes a large
            // index and throws IndexOutOfRangeException, as does one above the end; e.g. start 32,
            // c 'A' (65) gives index 33.
            return _charCodes[(int)(ushort)(c - _start)];
        }

        /// <summary>
        /// Get the start of the range.
        /// </summary>
        public ushort FirstCode() {
            return _start;
        }

        /// <summary>
        /// Get the end of the range.
        /// </summary>
        public ushort LastCode() {
            return _end;
        }

        private string GetChars() {
            // The capacity is one short of the final length, since the range is inclusive; the
            // builder simply grows.
            System.Text.StringBuilder chars = new System.Text.StringBuilder(LastCode() - FirstCode());
            // The loop counter is an int so that an end of 65535 can still terminate.
            for (int i = FirstCode(); i <= LastCode(); i++) {
                chars.Append((char)i);
            }
            return chars.ToString();
        }

        private readonly FontSource _fontSource;
        private readonly ushort _start;
        private readonly ushort _end;
        private ushort[] _charCodes;
    }
}
