using QUAVIRA.Math.Geometry;
using QUAVIRA.Math;
using QUAVIRA.Text;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Tables;

namespace QUAVIRA.Cad.Model.Text
{
	/// <summary>Helper to exclude white space from words.</summary>
	internal class DelimiterSplitter : ITokenParser
	{
		public DelimiterSplitter(string s, string w, string p)
		{
			// Delimiter groups in order: group 1 is dropped at the split, group 2 stays with the
			// left part, and group 3 starts the right part.
			delimiters = s + w + p;
			firstGroupEnd = s.Length;
			secondGroupEnd = firstGroupEnd + w.Length;
		}

		public DelimiterSplitter(string s, string w) : this(s, w, string.Empty)
		{
		}

		/// <summary>
		/// Find last unencoded black space character, or exclude intermediate white
		/// spaces.
		/// </summary>
		/// <remarks>
		/// <para>
		/// Stateful helper to find ends of words with holes (*, /, (space) etc.).
		/// </para>
		/// <para>
		/// We know that the string ends with a printable character (not white space),
		/// so we can safely produce all output.
		/// </para> 
		/// </remarks>
		public Pair<string, string> ReadOpenTag(string s, ref int at)
		{
			// The scan goes backward from before at and never tests index 0, so a leading
			// delimiter is never a split point.
			while (--at > 0)
			{
				int n = delimiters.IndexOf(s[at]);
				if (n >= 0)
				{
					if (n < firstGroupEnd)
						return new Pair<string, string>(s.Substring(0, at), s.Substring(at+1));
					else if (n < secondGroupEnd)
						return new Pair<string, string>(s.Substring(0, at + 1), s.Substring(at + 1));
					else
						return new Pair<string, string>(s.Substring(0, at), s.Substring(at));
				}
			}
			// at is set to -1 to tell the caller no delimiter is left.
			at = -1;
			// We're done since all words end with a printable character.
			return null;
		}

		/// <summary>
		/// Find next unencoded black space character, or exclude intermediate white
		/// spaces.
		/// </summary>
		/// <remarks>
		/// <para>
		/// Stateful helper to find ends of words with holes (*, /, (space) etc.).
		/// </para>
		/// <para>
		/// We know that the string ends with a printable character (not white space),
		/// so we can safely produce all output.
		/// </para> 
		/// </remarks>
		public Pair<string, string> ReadCloseTag(string s, ref int at)
		{
			int length = s.Length;
			// The forward scan starts after at, so the character at at is never tested.
			while (++at < length)
			{
				int n = delimiters.IndexOf(s[at]);
				if (n >= 0)
				{
					if (n < firstGroupEnd)
						return new Pair<string, string>(s.Substring(0, at), s.Substring(at+1));
					else if (n < secondGroupEnd)
						return new Pair<string, string>(s.Substring(0, at + 1), s.Substring(at + 1));
					else
						return new Pair<string, string>(s.Substring(0, at), s.Substring(at));
				}
			}
			at = -1;
			// We're done since all words end with a printable character.
			return null;
		}

		// Parameters/built instance state
		string delimiters;							// Concatenation of all suffix/prefix/suffix&prefix unencoded white space char
		int firstGroupEnd;							// End index of the first group in the concatenation
		int secondGroupEnd;							// End index of the second group in the concatenation
	}
}
