/*
 * Sets the drawer's current colour from the colour given at construction, resolved against the
 * context's current entity through its plot colour lookup on every draw. It adds no bounds or
 * world extent, returns itself from clipping and always passes the cull test, so it stays in the
 * draw sequence wherever it is placed.
 */
using System;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.Model;
using QUAVIRA.Math.Geometry;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Drawing.Wireframe;

/// <summary>
/// Drawable that sets a explicit color on an IDrawer.
/// </summary>
[Obsolete("Don't think this is needed anymore.")]
internal class LegacyColorSetter : IDrawable, IDrawableWithOptionalBounds
	, IDrawableFactory
{
	private Color color;
	public LegacyColorSetter(Color color) => this.color = color;

	public int CsDepthOffset => 0;

	/// <summary>
	/// Null bounds with flat set to true, so the setter takes no space.
	/// </summary>
	public IBounds3D GetBounds(DrawableDrawContext drawContext, out bool bFlat)
	{
		bFlat = true;
		return null;
	}

	public void Draw(DrawableDrawContext context, IDrawer2D drawer2D) => drawer2D.SetColor(
			context.GetPlotColor(context.CurrentEntity, color, true));
	public void GetWorldBounds(DrawableDrawContext context, Bounds3D bounds, bool bConsiderHidden) { }

	public InsideTestResult Clip(DrawableDrawContext context, out IDrawable newDrawable)
	{
		newDrawable = this;
		return InsideTestResult.None;
	}

	IDrawableInstance IDrawableFactory.CreateInstance(DrawableDrawContext context)
		=> new EmptyDrawableInstance.BoundsWrapperInstance(this);

	public IDrawable BoundsDrawable => this;

	public IBounds3D Bounds => null;

	public bool ClipTest(DrawableDrawContext context, ref bool anyChildVisible) => true;
}
