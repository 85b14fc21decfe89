using QUAVIRA;
using QUAVIRA.Cad.IO;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubSurfaces.BlendSupport {
	/// <summary>
	/// Accepts the old tag on read, but always writes the long tag whatever the version.
	/// </summary>
	public class SatPointCurve : SatBlendSupport {
		public const string TagName = "blend_support_point_curve";
		public const string OldTagName = "blendsuppnt";

		/// <summary>
		/// Gets the tag name of the SAT entity.
		/// </summary>
		/// <param name="version">The SAT version.</param>
		public override string GetTag(int version) {
			return TagName;
		}
	}
}
