using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Surfaces {
	/// <summary>
	/// A cone (a cylinder when its sine is 0): the base ellipse, the half angle as sine and cosine,
	/// and whether the surface is reversed.
	/// </summary>
	public class SatConePrimitive : SatSurfacePrimitive {
		public const string TagName = "cone";

		private Point3D center_;
		private Vector3D normal_;
		private Vector3D majorAxis_;
		private double ratio_;
		private double sine_;
		private double cosine_;
		private ToggleOptions.ToggleOption08 reversed_;

		public override string GetTag( int version ) {
			return TagName;
		}

		internal override void ReadParameters( SatReaderBase reader ) {
			center_ = reader.ReadPoint();
			normal_ = reader.ReadVector();
			majorAxis_ = reader.ReadVector();
			ratio_ = reader.ReadDouble();
			sine_ = reader.ReadDouble();
			cosine_ = reader.ReadDouble();
			reversed_ = new ToggleOptions.ToggleOption08( reader );
			base.ReadParameters( reader );
		}

		internal override void WriteParameters( SatWriterBase writer ) {
			writer.WritePosition( center_ );
			writer.WriteVector( normal_ );
			writer.WriteVector( majorAxis_ );
			writer.WriteDouble( ratio_ );
			writer.WriteDouble( sine_ );
			writer.WriteDouble( cosine_ );
			writer.WriteSymbol( reversed_ );
			base.WriteParameters( writer );
		}
	}
}
