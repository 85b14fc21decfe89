namespace QUAVIRA.Cad.Model.Text
{
	/// <summary>
	/// The defaults of text layout.
	/// </summary>
	internal static class TextDefaults
	{
		/// <summary>
		/// A resolver that finds no break in any text, so that text wraps only between its
		/// differently styled parts.
		/// </summary>
		public static readonly ITokenParser NullResolver = new NoBreakParser();

		/// <summary>
		/// The bounds that a text's stored extents are measured in: the whole layout box, empty
		/// lines and white space included.
		/// </summary>
		public const BoundsMode EmptyLine = BoundsMode.Bounds;

		private class NoBreakParser : ITokenParser
		{
			public Pair<string, string> ReadOpenTag( string text, ref int position )
			{
				position = -1;
				return null;
			}

			public Pair<string, string> ReadCloseTag( string text, ref int position )
			{
				position = -1;
				return null;
			}
		}
	}
}
