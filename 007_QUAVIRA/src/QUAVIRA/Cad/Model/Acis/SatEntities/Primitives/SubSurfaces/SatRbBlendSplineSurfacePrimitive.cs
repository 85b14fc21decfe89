/*
 * Adds only its own record tag to the blend spline surface; reading and writing are inherited
 * unchanged.
 */
namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubSurfaces;

public class SatRbBlendSplineSurfacePrimitive : SatBlendSplineSurfacePrimitive
{
	public const string TagName = "rb_blend_spl_sur";

	public const string OldTagName = "rbblnsur";

	public override string GetTag(int version)
	{
		return "rb_blend_spl_sur";
	}
}
