namespace QUAVIRA.Cad.Model.Acis.SatEntities {
	/// <summary>
	/// An edge: its start and end vertices, one of its coedges, its curve and its sense along the
	/// curve.
	/// </summary>
	public class SatEdge : SatGraphicalEntity {
		/// <summary>
		/// SAT identifier of this entity type.
		/// </summary>
		public const string TagName = "edge";

		private SatEntity start_;
		private double startParameter_;
		private SatEntity end_;
		private double endParameter_;
		private SatEntity coedge_;
		private SatEntity curve_;
		private ToggleOptions.ToggleOption03 reversed_;
		private string convexity_;

		public override string GetTag( int version ) {
			return TagName;
		}

		/// <summary>
		/// The curve parameters of the vertices and the convexity exist from version 7.0.
		/// </summary>
		internal override void ReadFields( SatReaderBase reader ) {
			base.ReadFields( reader );
			reader.RegisterEntity( reader.ReadPointer(), entity => start_ = entity );
			if ( reader.Version >= AcisFormat.AcisVersion7_0_Gate60 ) {
				startParameter_ = reader.ReadDouble();
			}
			reader.RegisterEntity( reader.ReadPointer(), entity => end_ = entity );
			if ( reader.Version >= AcisFormat.AcisVersion7_0_Gate60 ) {
				endParameter_ = reader.ReadDouble();
			}
			reader.RegisterEntity( reader.ReadPointer(), entity => coedge_ = entity );
			reader.RegisterEntity( reader.ReadPointer(), entity => curve_ = entity );
			reversed_ = new ToggleOptions.ToggleOption03( reader );
			if ( reader.Version >= AcisFormat.AcisVersion7_0_Gate62 ) {
				convexity_ = reader.ReadString();
			}
		}

		internal override void WriteFields( SatWriterBase writer ) {
			base.WriteFields( writer );
			writer.WritePointer( start_ );
			if ( writer.Version >= AcisFormat.AcisVersion7_0_Gate60 ) {
				writer.WriteDouble( startParameter_ );
			}
			writer.WritePointer( end_ );
			if ( writer.Version >= AcisFormat.AcisVersion7_0_Gate60 ) {
				writer.WriteDouble( endParameter_ );
			}
			writer.WritePointer( coedge_ );
			writer.WritePointer( curve_ );
			writer.WriteSymbol( reversed_ );
			if ( writer.Version >= AcisFormat.AcisVersion7_0_Gate62 ) {
				writer.WriteString( convexity_ );
			}
		}

		/// <summary>
		/// The start vertex, or null.
		/// </summary>
		public SatVertex Start {
			get { return start_ as SatVertex; }
		}

		/// <summary>
		/// The end vertex, or null.
		/// </summary>
		public SatVertex End {
			get { return end_ as SatVertex; }
		}
	}
}
