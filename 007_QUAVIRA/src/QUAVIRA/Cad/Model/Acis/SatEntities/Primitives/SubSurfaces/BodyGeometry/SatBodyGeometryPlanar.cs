/*
 * Holds the planar variant of body geometry: after the shared base fields come a vector, two
 * doubles and a curve, in one fixed order for every version. Only the tag changes with the
 * version, the word form from AcisVersion2_0_Gate80 and the numeric-string form before it. Write
 * emits the fields in exactly Read's order.
 */
using QUAVIRA;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Surfaces;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Curves;
using QUAVIRA.Drawing;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubSurfaces.BodyGeometry {
	public class SatBodyGeometryPlanar : SatBodyGeometry {
		public const string OldTagName = "1";
		public const string TagName = "plane";
		#region fields
		private Vector3D vector1;
		private double param_range;
		private double param_scale;
		private SatCurvePrimitive curve;
		#endregion

		#region Overrides
		/// <summary>
		/// Gets the tag name of the SAT geometry.
		/// </summary>
		/// <param name="version">The SAT version.</param>
		public override string GetTag(int version) {
			if (version >= AcisFormat.AcisVersion2_0_Gate80) {
				return TagName;
			} else {
				return OldTagName;
			}
		}
		#endregion//Overrides

		#region Restoring

		internal override void Read(SatReaderBase aContext) {
			base.Read(aContext);
			vector1 = aContext.ReadVector();
			param_range = aContext.ReadDouble();
			param_scale = aContext.ReadDouble();
			// The curve comes last here, while the circular variant reads its curve before its
			// other fields, so the field order differs between variants.
			curve = SatCurvePrimitive.ReadCurve(aContext);
		}
		#endregion//Restoring

		#region Writing
		internal override void Write(SatWriterBase aContext) {
			base.Write(aContext);
			aContext.WriteVector(vector1);
			aContext.WriteDouble(param_range);
			aContext.WriteDouble(param_scale);
			SatCurvePrimitive.WriteCurve(aContext, curve);
		}
		#endregion//Writing
	}
}
