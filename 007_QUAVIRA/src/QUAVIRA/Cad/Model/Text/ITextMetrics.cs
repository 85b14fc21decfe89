using System.Collections.Generic;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Text
{
	/// <summary>
	/// The measures of a font at the height, width factor, slant and spacing of a text style.
	/// </summary>
	public interface ITextMetrics
	{
		/// <summary>
		/// The text height.
		/// </summary>
		double FontHeight { get; }

		double MetricScale { get; }

		double SystemFontHeight { get; }

		/// <summary>
		/// How far the font reaches above the baseline.
		/// </summary>
		double Ascent { get; }

		/// <summary>
		/// How far the font reaches below the baseline.
		/// </summary>
		double Descent { get; }

		/// <summary>
		/// The move from the start of one line to the start of the next.
		/// </summary>
		Vector2D LineFeedAdvance { get; }

		/// <summary>
		/// Maps a canonical glyph (one unit high) to the text's size and slant.
		/// </summary>
		Matrix2D CharTransformation { get; }

		/// <summary>
		/// The factor by which the advance of each character is stretched.
		/// </summary>
		double CharSpacingFactor { get; }

		bool IsVertical { get; }

		Bounds2D GetBoundsDefault( string text );

		/// <summary>
		/// The bounds of <paramref name="text"/> drawn at the origin.
		/// </summary>
		Bounds2D GetBounds( string text, WhiteSpaceHandlingFlags whiteSpaceHandling, bool extendToDescent );

		/// <summary>
		/// The move from the start to the end of <paramref name="text"/>; when
		/// <paramref name="charAdvances"/> is not null, the position after each character is added to it.
		/// </summary>
		Vector2D GetAdvance( string text, IList<Vector2D> charAdvances );
	}
}
