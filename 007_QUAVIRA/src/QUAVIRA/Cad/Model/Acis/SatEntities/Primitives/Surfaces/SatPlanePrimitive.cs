/*
 * Reads and writes a plane's parameters in one fixed order: root point, normal, u direction and
 * the v-reversal flag, then the base class's u and v ranges when the version stores them.
 */
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Surfaces {
	/// <summary>
	/// A plane: a root point, the normal, the u direction and whether v is reversed.
	/// </summary>
	public class SatPlanePrimitive : SatSurfacePrimitive {
		public const string TagName = "plane";

		private Point3D root_;
		private Vector3D normal_;
		private Vector3D uDirection_;
		private ToggleOptions.ToggleOption08 reverseV_;

		public override string GetTag( int version ) {
			return TagName;
		}

		internal override void ReadParameters( SatReaderBase reader ) {
			root_ = reader.ReadPoint();
			normal_ = reader.ReadVector();
			uDirection_ = reader.ReadVector();
			reverseV_ = new ToggleOptions.ToggleOption08( reader );
			// The base fields come after the plane's own, and WriteParameters keeps the same
			// order, so a written plane reads back into the same fields.
			base.ReadParameters( reader );
		}

		internal override void WriteParameters( SatWriterBase writer ) {
			writer.WritePosition( root_ );
			writer.WriteVector( normal_ );
			writer.WriteVector( uDirection_ );
			writer.WriteSymbol( reverseV_ );
			base.WriteParameters( writer );
		}
	}
}
