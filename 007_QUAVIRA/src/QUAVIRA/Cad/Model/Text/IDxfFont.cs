using QUAVIRA.Text;

namespace QUAVIRA.Cad.Model.Text
{
	/// <summary>
	/// A font as text is laid out and drawn with it: an SHX font (<see cref="ShxFont"/>) or a
	/// TrueType font through System.Drawing (<see cref="FontAdapter"/>).
	/// </summary>
	public interface IDxfFont
	{
		/// <summary>
		/// The glyphs of <paramref name="text"/> laid side by side in <paramref name="color"/>.
		/// </summary>
		ILayoutedText GetText( string text, Color color, bool forMeasuring );

		/// <summary>
		/// Whether glyph outlines are filled.
		/// </summary>
		bool Filled { get; }

		bool IsTrueTypeFont { get; }

		ITextMetrics Metrics { get; }

		/// <summary>
		/// The System.Drawing font, or null for an SHX font.
		/// </summary>
		System.Drawing.Font TrueTypeFont { get; }

		bool IsDefinedCharacter( char c );

		ICanonicalGlyph GetCanonicalGlyph( char c, bool forMeasuring );
	}
}
