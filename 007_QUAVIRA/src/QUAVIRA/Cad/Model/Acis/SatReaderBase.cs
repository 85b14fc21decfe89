using System.Collections.Generic;
using QUAVIRA.Cad.Model.Acis.SatEntities;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Acis {
	/// <summary>
	/// Reads the values of SAT records, in the text form (<see cref="TextSatReader"/> and its
	/// pointer and reference forms) or the binary form (<see cref="BinarySatReader"/>). Entity and
	/// sub-entity lookups go to the file being read.
	/// </summary>
	internal interface SatReaderBase : IEntityReader, ISubEntityRegistry {
		/// <summary>
		/// The version of the file, as <see cref="AcisFormat"/>'s gates number them.
		/// </summary>
		int Version { get; }

		/// <summary>
		/// Reads the header fields that follow the version.
		/// </summary>
		void ReadHeader( SatHeader header );

		/// <summary>
		/// The index of the record that follows, given the index it has when none is stored.
		/// </summary>
		int TranslateIndex( int index );

		/// <summary>
		/// The record's type, or a sub-type tag; null at the end of a text input.
		/// </summary>
		string ReadIdentifier();

		int ReadInt();

		/// <summary>
		/// An entity index; -1 for none.
		/// </summary>
		int ReadPointer();

		double ReadDouble();

		Point3D ReadPoint();

		Vector3D ReadVector();

		string ReadString();

		/// <summary>
		/// An enumerated value: with <paramref name="values"/>, one of them; else an index into
		/// <paramref name="meanings"/>.
		/// </summary>
		int ReadEnum( string[] meanings, int[] values );

		int ReadEnum( string[] meanings );

		void ReadFlag( IFlagHolder flag );

		void ReadSubtypeStart();

		void ReadSubtypeEnd();

		/// <summary>
		/// Reads the end of a record. On a mismatch, false when <paramref name="readOnMismatch"/>,
		/// else a <see cref="SatFormatException"/>.
		/// </summary>
		bool ReadTerminator( bool readOnMismatch );

		/// <summary>
		/// Reads the rest of a record whose fields are not known.
		/// </summary>
		bool ReadUnknownData( ref List<UnknownDataElementBase> elements );

		/// <summary>
		/// A reader of the same kind at the same position, for the data of a sub-type.
		/// </summary>
		SatReaderBase Fork();
	}
}
