namespace QUAVIRA.Cad.Model.Acis.SatEntities {
	/// <summary>
	/// A face: its loops, its shell, its surface, its sense on the surface and whether it is
	/// double-sided.
	/// </summary>
	public class SatFace : SatGraphicalEntity {
		/// <summary>
		/// SAT identifier of this entity type.
		/// </summary>
		public const string TagName = "face";

		private SatEntity next_;
		private SatEntity loop_;
		private SatEntity shell_;
		private SatEntity subshell_;
		private SatEntity surface_;
		private ToggleOptions.ToggleOption03 reversed_;
		private ToggleOptions.ToggleOption04 doubleSided_;
		private ToggleOptions.ToggleOption09 outside_;

		public override string GetTag( int version ) {
			return TagName;
		}

		/// <summary>
		/// Only a double-sided face stores which side is inside.
		/// </summary>
		internal override void ReadFields( SatReaderBase reader ) {
			base.ReadFields( reader );
			reader.RegisterEntity( reader.ReadPointer(), entity => next_ = entity );
			reader.RegisterEntity( reader.ReadPointer(), entity => loop_ = entity );
			reader.RegisterEntity( reader.ReadPointer(), entity => shell_ = entity );
			reader.RegisterEntity( reader.ReadPointer(), entity => subshell_ = entity );
			reader.RegisterEntity( reader.ReadPointer(), entity => surface_ = entity );
			reversed_ = new ToggleOptions.ToggleOption03( reader );
			doubleSided_ = new ToggleOptions.ToggleOption04( reader );
			if ( doubleSided_.IsEnabled ) {
				outside_ = new ToggleOptions.ToggleOption09( reader );
			}
		}

		internal override void WriteFields( SatWriterBase writer ) {
			base.WriteFields( writer );
			writer.WritePointer( next_ );
			writer.WritePointer( loop_ );
			writer.WritePointer( shell_ );
			writer.WritePointer( subshell_ );
			writer.WritePointer( surface_ );
			writer.WriteSymbol( reversed_ );
			writer.WriteSymbol( doubleSided_ );
			if ( doubleSided_.IsEnabled ) {
				writer.WriteSymbol( outside_ );
			}
		}

		/// <summary>
		/// The next face of the shell.
		/// </summary>
		public override SatEntity Next {
			get { return next_; }
		}
	}
}
