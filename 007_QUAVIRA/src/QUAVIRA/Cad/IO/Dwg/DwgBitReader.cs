using System;
using System.IO;
using System.Text;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.IO;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.IO.Dwg
{
	/// <summary>
	/// Reads the bit-coded values of a DWG data stream. <see cref="DwgPrimitiveReader"/> reads
	/// one stream in the coding of a file version; <see cref="CompositeSectionStream"/> reads an
	/// object's data, text and handle streams as one.
	/// </summary>
	internal interface DwgBitReader
	{
		Stream BaseStream { get; }

		/// <summary>
		/// The byte position of the next read; setting it starts reading at that byte.
		/// </summary>
		long Position { get; set; }

		/// <summary>
		/// The bit at which the current object's data ends.
		/// </summary>
		uint DataEnd { set; }

		/// <summary>
		/// The bits of the current byte already read, 0 to 7.
		/// </summary>
		int BitIndex { get; }

		bool IsModified { get; set; }

		/// <summary>
		/// The encoding of the 8-bit texts.
		/// </summary>
		Encoding TextEncoding { get; set; }

		void SetName( string name );

		/// <summary>
		/// Reads from <paramref name="stream"/> from its start on, whose data ends after
		/// <paramref name="lengthInBits"/> bits.
		/// </summary>
		void WriteFromStream( Stream stream, uint lengthInBits );

		long GetBitPosition();

		void SetPosition( long bitPosition );

		/// <summary>
		/// Finds the text data of an object whose data ends with the bit at
		/// <paramref name="endBitPosition"/>: that bit tells whether text data is there, and the
		/// words before it give its size. Moves to the text data and returns its first bit.
		/// </summary>
		long AdvancePosition( long endBitPosition );

		bool ReadBit();

		bool ReadBoolean();

		/// <summary>
		/// Two bits, the first the high one.
		/// </summary>
		byte ReadBitPair();

		short ReadBitShort();

		short ReadInt16();

		int ReadBitLong();

		int ReadInt32();

		/// <summary>
		/// A bit long long: the number of bytes in three bits, then the bytes, lowest first.
		/// </summary>
		long ReadInt64();

		ulong ReadUInt64();

		double ReadBitDouble();

		double ReadDouble();

		double ReadDoubleWithDefault( double defaultValue );

		double ReadThickness();

		byte ReadByte();

		byte ReadRawByte();

		byte[] ReadBytes( int count );

		void ReadBytes( byte[] buffer, int offset, int count, bool flag );

		void ReadBytes( int count, PagedMemoryStream target );

		short ReadRawShort();

		/// <summary>
		/// An object's type: a short that versions from 2010 on store in a mode of two bits, a bit
		/// short before.
		/// </summary>
		short ReadRawInt16();

		int ReadRawInt32();

		uint ReadRawUInt32();

		ulong ReadRawUInt64();

		double ReadRawDouble();

		/// <summary>
		/// Copies the bits from the current position to the data end into
		/// <paramref name="target"/> and returns their count.
		/// </summary>
		uint ReadUInt32From( PagedMemoryStream target );

		Point2D ReadPoint2D();

		Point2D ReadPoint2DWithDefault( Point2D defaultValue );

		Point2D ReadRawPoint2D();

		Point3D ReadPoint3D();

		Point3D ReadPoint3DWithDefault( Point3D defaultValue );

		Point3D ReadRawPoint3D();

		Vector2D ReadVector2D();

		Vector2D ReadRawVector2D();

		Vector3D ReadVector3D();

		Vector3D ReadRawVector3D();

		/// <summary>
		/// An extrusion direction, which later versions store as one bit when it is the Z axis.
		/// </summary>
		Vector3D ReadNormal();

		/// <summary>
		/// A colour in the coding of the file version, its names read from this stream.
		/// </summary>
		Color ReadColor();

		/// <summary>
		/// A colour in the coding of the file version, its names read from
		/// <paramref name="reader"/>.
		/// </summary>
		Color ReadColorFrom( DwgBitReader reader );

		Color ReadColorFrom();

		/// <summary>
		/// A colour with its 32-bit value and names, as versions from 2004 on store them.
		/// </summary>
		Color ReadTrueColor( DwgBitReader reader );

		Color ReadTrueColor();

		void ReadColorAndTransparency( out EntityColor color, out Transparency transparency, out bool hasTransparency );

		DateTime ReadDateTime();

		DxfTimeSpan ReadTimeSpan();

		string ReadString();

		string ReadTextString();

		/// <summary>
		/// A text with a raw length and, before 2007, its own code page.
		/// </summary>
		string ReadCodePageString();

		ulong ReadHandle();

		/// <summary>
		/// A handle reference's value, whatever its reference code.
		/// </summary>
		ulong ReadHandleValue();

		ulong ReadHandleReference( bool resolveRelative );

		ulong ReadHandleReference( ulong ownerHandle, bool resolveRelative );

		ulong ReadHandleReference( ulong ownerHandle, bool resolveRelative, out ReferenceType referenceType );

		void SkipBytes( int count );

		/// <summary>
		/// Moves to the start of the next byte when the position is inside one, so what follows
		/// is read from a byte boundary.
		/// </summary>
		void ResetShift();
	}
}
