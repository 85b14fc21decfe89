using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Text
{
	/// <summary>
	/// The outline of one character in a canonical position: at the origin, one unit high, before
	/// the text's own scaling and slant are applied.
	/// </summary>
	public interface ICanonicalGlyph
	{
		/// <summary>
		/// The character.
		/// </summary>
		char Letter { get; }

		/// <summary>
		/// The outline.
		/// </summary>
		IShape2D Path { get; }

		/// <summary>
		/// Whether the outline is filled (TrueType) or drawn as lines (SHX).
		/// </summary>
		bool Filled { get; }

		/// <summary>
		/// Where the next character starts.
		/// </summary>
		Vector2D Advance { get; }

		/// <summary>
		/// The bounds of the outline.
		/// </summary>
		Bounds2D GetBounds();
	}
}
