/*
 * Sets the drawer's current colour from a fixed colour given at construction, resolved per entity
 * through the context's plot colour lookup. It has no extent: bounds are null and flat, clipping
 * keeps it unchanged, and the cull test always passes, so the colour change is never skipped.
 */
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.Model;
using QUAVIRA.Math.Geometry;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Drawing.Wireframe;

/// <summary>
/// Drawable that sets a explicit color on an IDrawer.
/// </summary>
internal class ColorSetter : IDrawable, IDrawableWithOptionalBounds
	, IDrawableFactory
{
	private Color color;
	public ColorSetter(Color color) => this.color = color;
	public int CsDepthOffset => 0;
	public IBounds3D GetBounds(DrawableDrawContext drawContext, out bool bFlat)
	{
		bFlat = true;
		return null;
	}
	/// <summary>
	/// The colour is resolved again on every draw, so it follows the context's current entity.
	/// </summary>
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
