using QUAVIRA.Math;
using QUAVIRA.Text;

namespace QUAVIRA.Cad.Model.Text
{
	/// <summary>
	/// A glyph as the fonts of this library give it out: a canonical glyph that can draw itself.
	/// </summary>
	internal interface GlyphBase : ICanonicalGlyph
	{
		/// <summary>
		/// Whether the glyph has an outline; when not, <see cref="ICanonicalGlyph.GetBounds"/>
		/// must not be called and the glyph is skipped.
		/// </summary>
		bool HasPath { get; }

		/// <summary>
		/// Whether the character is a combining mark, which draws over the character before it.
		/// </summary>
		bool IsCombining { get; }

		void Draw( IPathDrawer pathDrawer, Matrix4D transform, Color color, double thicknessOffset );
	}
}
