/*
 * Font search result for SHX fonts. All three constructors pass their arguments unchanged to the
 * base class, and the only override supplies the lookup type name.
 */
using System;

namespace QUAVIRA.Cad.Drawing
{
	/// <summary>
	///     <see cref="T:QUAVIRA.Drawing.FontSearchResult" /> for SHX fonts.
	/// </summary>
	public class ShxFontSearchResult : QUAVIRA.Drawing.FontSearchResult
	{
		public ShxFontSearchResult(string filename, QUAVIRA.Drawing.IFontFileLoader fontFileLoader, bool found) : base(filename, fontFileLoader, found)
		{
		}

		public ShxFontSearchResult(string filename, QUAVIRA.Drawing.IFontFileLoader fontFileLoader, Exception exception) : base(filename, fontFileLoader, exception)
		{
		}

		public ShxFontSearchResult(string filename, QUAVIRA.Drawing.IFontFileLoader fontFileLoader, string foundLocation, bool found) : base(filename, fontFileLoader, foundLocation, found)
		{
		}

		public override string FontLookupType
		{
			get
			{
				// The name is not a literal; it is fetched from StringLookup by a numeric key.
				return global::StringLookup.GetString(82616);
			}
		}
	}
}
