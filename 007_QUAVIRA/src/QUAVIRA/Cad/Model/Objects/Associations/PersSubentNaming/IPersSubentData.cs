namespace QUAVIRA.Cad.Model.Objects.Associations.PersSubentNaming
{
	/// <summary>
	/// Reads the data of persistent subentity names: counts, ids and doubles, in the order they
	/// were written, from a DWG record, DXF groups or a buffer.
	/// </summary>
	internal interface IPersSubentDataReader
	{
		/// <summary>Reads a count.</summary>
		uint ReadCount();

		/// <summary>Reads an id.</summary>
		uint ReadId();

		/// <summary>Reads a double.</summary>
		double ReadDouble();

		/// <summary>Reads a subentity naming record.</summary>
		SubentNamingRecord ReadSubent();
	}

	/// <summary>
	/// Writes the data of persistent subentity names, as <see cref="IPersSubentDataReader"/>
	/// reads it.
	/// </summary>
	internal interface IPersSubentDataWriter
	{
		/// <summary>Writes a count.</summary>
		void WriteCount( uint n );

		/// <summary>Writes an id.</summary>
		void WriteId( uint n );

		/// <summary>Writes a double.</summary>
		void WriteDouble( double value );

		/// <summary>Writes a subentity naming record.</summary>
		void WriteSubent( SubentNamingRecord record );
	}

	/// <summary>
	/// A part of the persistent naming data that reads and writes itself.
	/// </summary>
	internal interface IPersSubentNamingStreamer
	{
		/// <summary>Reads the part.</summary>
		void ReadFrom( PersistentNamingData data, IPersSubentDataReader reader );

		/// <summary>Writes the part.</summary>
		void WriteTo( PersistentNamingData data, IPersSubentDataWriter writer );
	}
}
