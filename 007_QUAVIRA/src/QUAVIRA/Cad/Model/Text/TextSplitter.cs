/*
 * Splits a string at an index into a pair of before and after parts, stepping the index back by
 * one for an open tag and forward by one for a close tag. On failure it sets the index to -1 and
 * returns null. It holds no state and is used through Instance.
 */
namespace QUAVIRA.Cad.Model.Text
{
	internal class TextSplitter : ITokenParser
	{
		private TextSplitter()
		{
		}

		public Pair<string, string> ReadOpenTag(string text, ref int index)
		{
			if ((text.Length > 1) && (index >= 1) && (text.Length >= index - 1))
			{
				// For example, "abcd" with index 2 becomes index 1 and gives ("a", "bcd").
				index-- ;
				return new Pair<string, string>(text.Substring(0, index), text.Substring(index)) ;
			}
			else
			{
				index = -1 ;
				return null ;
			}
		}

		public Pair<string, string> ReadCloseTag(string text, ref int index)
		{
			if ((text.Length > 1) && (text.Length >= index + 1))
			{
				// For example, "abcd" with index 2 becomes index 3 and gives ("abc", "d").
				index++ ;
				return new Pair<string, string>(text.Substring(0, index), text.Substring(index)) ;
			}
			else
			{
				index = -1 ;
				return null ;
			}
		}

		internal static readonly ITokenParser Instance = new TextSplitter() ;
	}
}
