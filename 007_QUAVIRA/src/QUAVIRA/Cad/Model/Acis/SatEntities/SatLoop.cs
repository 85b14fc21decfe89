namespace QUAVIRA.Cad.Model.Acis.SatEntities {
	/// <summary>
	/// A loop of a face: its first coedge and the next loop of the face.
	/// </summary>
	public class SatLoop : SatGraphicalEntity {
		/// <summary>
		/// SAT identifier of this entity type.
		/// </summary>
		public const string TagName = "loop";

		private SatEntity next_;
		private SatEntity coedge_;
		private SatEntity face_;

		public override string GetTag( int version ) {
			return TagName;
		}

		internal override void ReadFields( SatReaderBase reader ) {
			base.ReadFields( reader );
			reader.RegisterEntity( reader.ReadPointer(), entity => next_ = entity );
			reader.RegisterEntity( reader.ReadPointer(), entity => coedge_ = entity );
			reader.RegisterEntity( reader.ReadPointer(), entity => face_ = entity );
		}

		internal override void WriteFields( SatWriterBase writer ) {
			base.WriteFields( writer );
			writer.WritePointer( next_ );
			writer.WritePointer( coedge_ );
			writer.WritePointer( face_ );
		}

		/// <summary>
		/// The next loop of the face.
		/// </summary>
		public override SatEntity Next {
			get { return next_; }
		}
	}
}
