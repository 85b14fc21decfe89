/*
 * Changes the drawer's current colour to the configured background colour as one step in a
 * drawable sequence, so later drawables paint with it. It draws no geometry: it reports no bounds,
 * clips to itself and always passes the cull test, so it is never dropped.
 */
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.Model;
using QUAVIRA.Math.Geometry;
using QUAVIRA.Math;
using QUAVIRA.Drawing;

namespace QUAVIRA.Cad.Drawing.Wireframe;

/// <summary>
/// Drawable that sets the background color on an IDrawer.
/// </summary>
internal class BackgroundColorSetter : IDrawable, IDrawableWithOptionalBounds
	, IDrawableFactory
{
	public BackgroundColorSetter() { }

	public int CsDepthOffset => 0;

	public IBounds3D GetBounds(DrawableDrawContext drawContext, out bool bFlat)
	{
		bFlat = true;
		return null;
	}

	public void Draw(DrawableDrawContext context, IDrawer2D drawer2D)
	{
		// Alpha comes from the current entity, and the colour value comes from the config's
		// background colour.
		var color = new ArgbColor(context.CurrentEntity.GetAlpha(context), context.Config.BackColor.ArgbUInt32);
		drawer2D.SetColor(color);
	}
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
