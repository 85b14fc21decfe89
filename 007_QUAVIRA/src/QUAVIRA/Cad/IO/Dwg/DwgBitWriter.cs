using System;
using System.IO;
using System.Text;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.IO.Dwg
{
	/// <summary>
	/// Writes the bit-coded values of a DWG data stream. <see cref="DwgWriterBase"/> and its
	/// subclasses write one stream in the coding of a file version; the 2007 and R13 writers hand
	/// the values, texts and handles of an object on to the streams that hold them.
	/// </summary>
	internal interface DwgBitWriter
	{
		Stream BaseStream { get; }

		DxfVersion Version { get; }

		/// <summary>
		/// The encoding of the 8-bit texts.
		/// </summary>
		Encoding Encoding { get; }

		/// <summary>
		/// The writer of the object data: the writer itself, or the main stream of a container.
		/// </summary>
		DwgFilerBase MainWriter { get; }

		/// <summary>
		/// The writer of the texts, which versions from 2007 on keep in a stream of their own.
		/// </summary>
		DwgFilerBase DataWriter { get; }

		/// <summary>
		/// The writer of the handle references, which objects from R13 on keep after their data.
		/// </summary>
		DwgFilerBase HandleWriter { get; }

		/// <summary>
		/// Empties the streams, to write the next object from their start.
		/// </summary>
		void Reset();

		void WriteBit( bool value );

		void WriteByte( byte value );

		void WriteBytes( byte[] data );

		void WriteBytes( byte[] data, int offset, int count );

		/// <summary>
		/// Two bits, the high one first.
		/// </summary>
		void WriteBitCode( byte code );

		void WriteBitShort( short value );

		/// <summary>
		/// A short that versions from 2010 on store in a mode of two bits; a bit short before,
		/// which must not be 0.
		/// </summary>
		void WriteBitShortChecked( short value );

		void WriteBitLong( int value );

		void WriteBitLongLong( long value );

		void WriteBitDouble( double value );

		void WriteBitDoubleWithDefault( double value, double defaultValue );

		void WriteBitThickness( double value );

		/// <summary>
		/// An extrusion direction, which versions from 2000 on store as one bit when it is the Z
		/// axis.
		/// </summary>
		void WriteVector3DDefault( Vector3D value );

		void WriteVector3D( Vector3D value );

		void WriteBitVector3D( Vector3D value );

		void WriteBitVector2D( Vector2D value );

		void WriteBitPoint2D( Point2D value );

		void WriteBitPoint3D( Point3D value );

		void WriteBitPoint3DWithDefault( Point3D value, Point3D defaultValue );

		void WriteRawShort( short value );

		void WriteRawInt32( int value );

		void WriteRawUInt32( uint value );

		void WriteRawUInt64( ulong value );

		void WriteRawDouble( double value );

		void WriteRawPoint2D( Point2D value );

		void WriteRawPoint3D( Point3D value );

		void WriteRawVector2D( Vector2D value );

		void WriteRawVector3D( Vector3D value );

		void WriteString( string value );

		/// <summary>
		/// A text with a raw length and, before 2007, its code page.
		/// </summary>
		void WriteUnicodeString( string value );

		void WriteColor( Color color );

		void WriteColor( DwgBitWriter writer, Color color );

		void WriteCmColor( Color color );

		void WriteCmColor( DwgBitWriter writer, Color color );

		void WriteEntityColor( EntityColor color, Transparency transparency, bool flag );

		void WriteDateTime( DateTime value );

		void WriteTimeSpan( DxfTimeSpan value );

		void WriteHandle( ReferenceType? referenceType, ulong handle );

		void WriteHandleReference( ReferenceType? referenceType, ulong handle );

		void WriteHandleReference( ReferenceType referenceType, IDxfHandledObject handledObject );

		void WriteHandleReference( byte code, IDxfHandledObject handledObject );

		void WriteHandleReference( byte code, ulong handle );

		void WriteSoftOwnershipReference( IDxfHandledObject handledObject );

		void WriteHardOwnershipReference( IDxfHandledObject handledObject );

		void WriteHardPointerReference( IDxfHandledObject handledObject );

		void WriteSoftPointerReference( IDxfHandledObject handledObject );

		/// <summary>
		/// Writes four zero bytes and returns the bit position where they start, for a size that is
		/// written there later.
		/// </summary>
		long WriteLongPlaceholder();

		/// <summary>
		/// Writes what is pending of the last byte; a container also writes the size it reserved
		/// and appends the texts and handles of the object.
		/// </summary>
		void Flush();
	}
}
