/*
 * Combines two token parsers into one: each tag read tries the first parser and falls back to the
 * second only when the first returns null. Both parsers read from the same starting position.
 */
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Text {
#region FallbackLookup

    internal class FallbackLookup : ITokenParser {
        public FallbackLookup(ITokenParser first, ITokenParser second) {
            this.first = first;
            this.second = second;
        }

        public Pair<string, string> ReadOpenTag(string text,
            ref int position
        ) {
            int oldPosition = position;
            Pair<string, string> result
                = first.ReadOpenTag(text, ref position);
            if (result == null) {
                // Undoes any advance the first parser made through the ref position, so the second
                // parser starts at the same character.
                position = oldPosition;
                result = second.ReadOpenTag(text, ref position);
            }
            // Still null when both parsers fail; position is then wherever the second parser left
            // it.
            return result;
        }

        public Pair<string, string> ReadCloseTag(string text,
            ref int position
        ) {
            int oldPosition = position;
            Pair<string, string> result
                = first.ReadCloseTag(text, ref position);
            if (result == null) {
                position = oldPosition;
                result = second.ReadCloseTag(text, ref position);
            }
            return result;
        }

        private ITokenParser first;
        private ITokenParser second;
    }
#endregion FallbackLookup
}
