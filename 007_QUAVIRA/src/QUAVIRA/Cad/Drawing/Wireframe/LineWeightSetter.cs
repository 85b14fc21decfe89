/*
 * Passes a fixed line weight given at construction to the drawer when drawn, so drawables that
 * follow on the same drawer use it. It has no geometry: its bounds are null and flat, it has no
 * world extent, clipping leaves it unchanged and it is never culled.
 */
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Math.Geometry;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Drawing.Wireframe;

/// <summary>
/// Drawable that sets a line weight on an IDrawer.
/// </summary>
internal class LineWeightSetter : IDrawable, IDrawableWithOptionalBounds
	, IDrawableFactory
{
	private short lineWeight;
	public LineWeightSetter(short lineWeight) => this.lineWeight = lineWeight;

	public int CsDepthOffset => 0;

	public IBounds3D GetBounds(DrawableDrawContext drawContext, out bool bFlat)
	{
		bFlat = true;
		return null;
	}

	public void Draw(DrawableDrawContext context, IDrawer2D drawer2D)
	{
		// The short value is forwarded as is, with no scaling or range check here.
		drawer2D.SetLineWeight(lineWeight);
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
