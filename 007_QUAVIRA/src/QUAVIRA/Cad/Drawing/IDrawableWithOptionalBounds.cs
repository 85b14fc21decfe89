using QUAVIRA.Cad.Drawing.Wireframe;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Drawing
{
	/// <summary>
	/// Something drawn that may keep bounds, tested against the clip square before it is drawn.
	/// </summary>
	public interface IDrawableWithOptionalBounds
	{
		/// <summary>
		/// The kept bounds, or null.
		/// </summary>
		IBounds3D Bounds { get; }

		/// <summary>
		/// The drawable that the bounds belong to and that is drawn.
		/// </summary>
		IDrawable BoundsDrawable { get; }

		/// <summary>
		/// Tests the bounds against the clip square: false when nothing needs drawing.
		/// <paramref name="hasInside"/> becomes true once the bounds lie wholly inside, so that
		/// nested drawables skip their own tests.
		/// </summary>
		bool ClipTest( DrawableDrawContext drawContext, ref bool hasInside );
	}
}
