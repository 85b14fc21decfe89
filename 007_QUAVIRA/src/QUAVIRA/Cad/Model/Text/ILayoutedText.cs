using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Model.Text
{
	/// <summary>
	/// A run of text in one font and colour, laid out from the origin.
	/// </summary>
	public interface ILayoutedText
	{
		string Text { get; }

		IDxfFont Font { get; }

		Color Color { get; }

		bool Filled { get; }

		/// <summary>
		/// The outline in canonical glyph units, before <see cref="BasicTransformation"/>.
		/// </summary>
		IShape2D CanonicalPath { get; }

		/// <summary>
		/// The outline at the text's size and slant.
		/// </summary>
		IShape2D TransformedPath { get; }

		/// <summary>
		/// Maps <see cref="CanonicalPath"/> to <see cref="TransformedPath"/>.
		/// </summary>
		Matrix2D BasicTransformation { get; }

		/// <summary>
		/// The advance in canonical glyph units.
		/// </summary>
		Vector2D CanonicalAdvance { get; }

		/// <summary>
		/// The advance at the text's size.
		/// </summary>
		Vector2D Advance { get; }

		/// <summary>
		/// Draws the text under <paramref name="transformation"/> and returns where a following
		/// run would start.
		/// </summary>
		Vector3D Draw( IPathDrawer drawer, Matrix4D transformation, double thicknessOffset );
	}
}
