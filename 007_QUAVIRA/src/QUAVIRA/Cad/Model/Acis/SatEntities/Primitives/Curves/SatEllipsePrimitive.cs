using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Curves {
	/// <summary>
	/// An ellipse: the center, the normal, the major axis (its length is the major radius) and the
	/// ratio of the minor radius to the major.
	/// </summary>
	public class SatEllipsePrimitive : SatCurvePrimitive {
		public const string TagName = "ellipse";

		private Point3D center_;
		private Vector3D normal_;
		private Vector3D majorAxis_;
		private double ratio_;

		public override string GetTag( int version ) {
			return TagName;
		}

		internal override void ReadFields( SatReaderBase reader ) {
			center_ = reader.ReadPoint();
			normal_ = reader.ReadVector();
			majorAxis_ = reader.ReadVector();
			ratio_ = reader.ReadDouble();
			base.ReadFields( reader );
		}

		internal override void WriteFields( SatWriterBase writer ) {
			writer.WritePosition( center_ );
			writer.WriteVector( normal_ );
			writer.WriteVector( majorAxis_ );
			writer.WriteDouble( ratio_ );
			base.WriteFields( writer );
		}
	}
}
