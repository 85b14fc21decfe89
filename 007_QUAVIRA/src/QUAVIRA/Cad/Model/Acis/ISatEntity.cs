namespace QUAVIRA.Cad.Model.Acis {
	/// <summary>
	/// A part of a SAT record that reads and writes its own fields.
	/// </summary>
	internal interface ISatEntity {
		void ReadFrom( SatReaderBase reader );

		void WriteTo( SatWriterBase writer );
	}

	/// <summary>
	/// Has a SAT tag, the word that names its kind in a file.
	/// </summary>
	public interface ITagged {
		string GetTag( int version );
	}

	/// <summary>
	/// A sub-entity's content.
	/// </summary>
	internal interface ISatSerializable {
		void ReadContent( SatReaderBase reader );

		void WriteContent( SatWriterBase writer );
	}
}
