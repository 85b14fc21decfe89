/*
 * Changes the line type held on the draw context rather than on the drawer, so it affects
 * drawables that run after it with the same context. It must come before the lines it styles; it
 * has no bounds, keeps itself through clipping and always passes the cull test.
 */
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Math.Geometry;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Drawing.Wireframe;

/// <summary>
/// Drawable that sets a line type on the draw context.
/// </summary>
internal class LineTypeSetter : IDrawable, IDrawableWithOptionalBounds
	, IDrawableFactory
{
	private DxfLineType lineType;
	public LineTypeSetter(DxfLineType lineType) => this.lineType = lineType;

	public int CsDepthOffset => 0;

	public IBounds3D GetBounds(DrawableDrawContext drawContext, out bool bFlat)
	{
		bFlat = true;
		return null;
	}

	/// <summary>
	/// The drawer argument is not touched, and the line type is looked up with no entity passed.
	/// </summary>
	public void Draw(DrawableDrawContext context, IDrawer2D drawer2D)
		=> context.LineType = context.GetLineType(null, lineType);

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
