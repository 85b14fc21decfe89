/*
 * Sets the drawer's current colour for the drawables that follow, using either the config's fixed
 * foreground colour or a colour resolved from the stored one. It adds no geometry: it has no
 * bounds and no world extent, and clipping and culling always keep it in the draw sequence.
 */
using System;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.Model;
using QUAVIRA.Math.Geometry;
using QUAVIRA.Math;
using QUAVIRA.Drawing;

namespace QUAVIRA.Cad.Drawing.Wireframe;

/// <summary>
/// Drawable that sets the foreground color on an IDrawer.
/// </summary>
[Obsolete("Don't think this is needed anymore.")]
internal class ForegroundColorSetter : IDrawable, IDrawableWithOptionalBounds
	, IDrawableFactory
{
	/// <summary>
	/// Fallback colour, used only when the config has no fixed foreground colour.
	/// </summary>
	private Color color;
	public ForegroundColorSetter(Color color) => this.color = color;

	public int CsDepthOffset => 0;

	public IBounds3D GetBounds(DrawableDrawContext drawContext, out bool bFlat)
	{
		bFlat = true;
		return null;
	}

	/// <summary>
	/// A configured fixed foreground colour overrides the entity colour; only otherwise is the
	/// plot colour resolved.
	/// </summary>
	public void Draw(DrawableDrawContext context, IDrawer2D drawer2D)
	{
		if (context.Config.FixedForegroundColor.HasValue)
			drawer2D.SetColor(context.Config.FixedForegroundColor.Value);
		else
			drawer2D.SetColor(context.GetPlotColor(context.CurrentEntity, color, true));
	}

	public void GetWorldBounds(DrawableDrawContext context, Bounds3D bounds, bool bConsiderHidden) { }

	/// <summary>
	/// Returns itself with None rather than Inside or Outside, so clipping never replaces or
	/// removes the colour change.
	/// </summary>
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
