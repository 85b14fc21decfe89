namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubSurfaces
{
	/// <summary>
	/// Surface surface var blend spline surface primitive.
	/// </summary>
	public class SatSurfaceSurfaceVarBlendSplineSurfacePrimitive : SatVarBlendSplineSurfacePrimitive
	{

		/// <summary>
		/// Gets the tag that appears in the sat file.
		/// </summary>
		/// <param name="version">Format version.</param>
		/// <returns>The tag name.</returns>
		public override string GetTag(int version)
		{
			// Versions from 21200 on get the new tag and older ones the old tag. Both are
			// registered for reading.
			if (version >= 21200)
			{
                return TagName;
			}

            return OldTagName;
		}

		/// <summary>
		/// Sat tag name.
		/// </summary>
		public const string TagName = "srf_srf_v_bl_spl_sur";
		/// <summary>
		/// Previous sat tag name.
		/// </summary>
		public const string OldTagName = "srfsrfblndsur";
	}
}
