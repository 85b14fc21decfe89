/*
 * Holds the degenerate variant of body geometry: after the shared base fields come three vectors.
 * It uses the word tag from AcisVersion2_0_Gate80 and the numeric-string tag before it.
 */
using QUAVIRA;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Base;
using QUAVIRA.Drawing;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubSurfaces.BodyGeometry {
	public class SatBodyGeometryDegenerate : SatBodyGeometry {
		public const string OldTagName = "3";
		public const string TagName = "deg";
		#region fields

		private Vector3D vector1;
		private Vector3D vector2;
		private Vector3D vector3;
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
			// The stream order is vector3, vector1, vector2, not numeric order. Write repeats that
			// order, and changing either side alone would swap values on a round trip.
			vector3 = aContext.ReadVector();
			vector1 = aContext.ReadVector();
			vector2 = aContext.ReadVector();
		}
		#endregion//Restoring

		#region Writing
		internal override void Write(SatWriterBase aContext) {
			base.Write(aContext);
			aContext.WriteVector(vector3);
			aContext.WriteVector(vector1);
			aContext.WriteVector(vector2);
		}
		#endregion//Writing
	}
}
