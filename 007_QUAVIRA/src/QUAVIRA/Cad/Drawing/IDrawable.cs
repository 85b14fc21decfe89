using QUAVIRA.Cad.Drawing.Wireframe;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Drawing
{
	/// <summary>
	/// Something drawn in a wireframe drawing (a line, a shape, an entity, a block...), made once
	/// from the model and then drawn, bounded and clipped any number of times.
	/// </summary>
	public interface IDrawable : IDrawableWithOptionalBounds
	{
		/// <summary>
		/// How many coordinate systems above the current one this drawable is drawn in.
		/// </summary>
		int CsDepthOffset { get; }

		/// <summary>
		/// The bounds in the coordinate system of the drawable, or null where it has none of its
		/// own. <paramref name="isOwnBounds"/> tells whether they are kept by the drawable.
		/// </summary>
		IBounds3D GetBounds( DrawableDrawContext drawContext, out bool isOwnBounds );

		/// <summary>
		/// Draws to <paramref name="drawer"/> in device coordinates.
		/// </summary>
		void Draw( DrawableDrawContext drawContext, IDrawer2D drawer );

		/// <summary>
		/// Adds the bounds of the drawable, in the coordinates of the context, to
		/// <paramref name="bounds"/>.
		/// </summary>
		void GetWorldBounds( DrawableDrawContext drawContext, Bounds3D bounds, bool includeInvisibleDrawables );

		/// <summary>
		/// Clips against the clip square of the context; <paramref name="clippedDrawable"/> is what
		/// remains.
		/// </summary>
		InsideTestResult Clip( DrawableDrawContext drawContext, out IDrawable clippedDrawable );
	}
}
