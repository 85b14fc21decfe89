using System.Collections.Generic;
using QUAVIRA.Cad.Model.Acis.SatEntities;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Acis {
	/// <summary>
	/// Writes the values of SAT records, in the text form (<see cref="TextSatWriter"/>) or the
	/// binary form (<see cref="BinarySatWriter"/>), in the order <see cref="SatReaderBase"/> reads
	/// them.
	/// </summary>
	internal interface SatWriterBase : IEntityReader, ISubEntityRegistry {
		int Version { get; }

		void WriteHeader( SatHeader header );

		void WriteIdentifier( string identifier );

		void WriteInt( int i );

		void WritePointer( int i );

		/// <summary>
		/// The entity's index; -1 for null.
		/// </summary>
		void WritePointer( SatEntity e );

		void WriteDouble( double d );

		void WritePosition( Point3D point );

		void WriteVector( Vector3D vector );

		void WriteString( string s );

		void WriteIdentifier( string[] meanings, int[] values, int value );

		void WriteIdentifier( string[] meanings, int value );

		void WriteSymbol( IFlagHolder flag );

		/// <summary>
		/// Starts a sub-type.
		/// </summary>
		void WriteTrue();

		/// <summary>
		/// Ends a sub-type.
		/// </summary>
		void WriteFalse();

		/// <summary>
		/// Ends a record.
		/// </summary>
		void WriteEndMarker();

		void WriteNewLine();

		void WriteUnknownData( List<UnknownDataElementBase> unknownElements, bool allElements );
	}
}
