using System;
using System.Drawing;

namespace QUAVIRA.Drawing
{
	/// <summary>
	/// Result of a search for a TrueType font by extending FontSearchResult.
	/// </summary>
	public class TrueTypeFontSearchResult : FontSearchResult
	{
		private FontStyle fontStyle;
		private bool trueTypeFontFamilyFound;
		/// <summary>
		/// The two TrueType flags stay false when the exception constructor is used, because only
		/// the other constructor assigns them.
		/// </summary>
		private bool trueTypeFontStyleAvailable;

		/// <summary>
		/// Constructs and initializes a TrueTypeFontSearchResult instance.
		/// </summary>
		/// <param name="filename">Filename where the font was found.</param>
		/// <param name="fontStyle">FontStyle that was searched for, for example.</param>
		/// <param name="fontFileLoader">Font file loader.</param>
		/// <param name="found">Whether the font was found.</param>
		/// <param name="trueTypeFontFamilyFound">Whether the TrueType font family was found.</param>
		/// <param name="trueTypeFontStyleAvailable">Whether the TrueType font style was found.</param>
		public TrueTypeFontSearchResult(string filename,
			FontStyle fontStyle, IFontFileLoader fontFileLoader,
			bool found, bool trueTypeFontFamilyFound,
			bool trueTypeFontStyleAvailable)
			: base(filename, fontFileLoader, found)
		{
			this.fontStyle = fontStyle;
			this.trueTypeFontFamilyFound = trueTypeFontFamilyFound;
			this.trueTypeFontStyleAvailable = trueTypeFontStyleAvailable;
		}

		/// <summary>
		/// Constructs and initializes a TrueTypeFontSearchResult instance.
		/// </summary>
		/// <param name="filename">Filename where the font was found.</param>
		/// <param name="fontStyle">FontStyle that was searched for, for example.</param>
		/// <param name="fontFileLoader">Font file loader.</param>
		/// <param name="exception">Exception generated in attempt to load the font file.</param>
		public TrueTypeFontSearchResult(string filename,
			FontStyle fontStyle, IFontFileLoader fontFileLoader,
			Exception exception)
			: base(filename, fontFileLoader, exception)
		{
			// Only the style is recorded here, so TrueTypeFontFamilyFound and
			// TrueTypeFontStyleAvailable read false after a failed load.
			this.fontStyle = fontStyle;
		}

		/// <summary>
		/// The font style that was searched for, for example.
		/// </summary>
		public FontStyle FontStyle
		{
			get { return fontStyle; }
			set { fontStyle = value; }
		}

		/// <summary>
		/// Whether the TrueType font family was found.
		/// </summary>
		public bool TrueTypeFontFamilyFound
		{
			get { return trueTypeFontFamilyFound; }
			set { trueTypeFontFamilyFound = value; }
		}

		/// <summary>
		/// Whether the TrueType font style was found.
		/// </summary>
		public bool TrueTypeFontStyleAvailable
		{
			get { return trueTypeFontStyleAvailable; }
			set { trueTypeFontStyleAvailable = value; }
		}

		/// <summary>
		/// "TrueType font file"
		/// </summary>
		public override string FontLookupType
		{
			// Returned as a fixed label so the base class output can say which kind of lookup
			// produced this result.
			get { return "TrueType font file"; }
		}

		/// <summary>
		/// Appends the TrueType fields after the base details, so the base lines come first in the
		/// printed text.
		/// </summary>
		protected override void AppendInfo(System.Text.StringBuilder sb)
		{
			base.AppendInfo(sb);
			// Each field sits on its own CRLF line with two leading spaces, and no line break
			// follows the last one.
			sb.Append($"  FontStyle = {fontStyle}\r\n  TrueTypeFontFamilyFound = {trueTypeFontFamilyFound}\r\n  TrueTypeFontStyleAvailable = {trueTypeFontStyleAvailable}");
		}
	}
}
