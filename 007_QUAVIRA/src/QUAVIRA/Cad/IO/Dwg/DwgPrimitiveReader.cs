using System;
using System.IO;
using System.Text;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.IO;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.IO.Dwg
{
	/// <summary>
	/// Reads the bit-coded values of one DWG stream, bits from the high end of each byte on. The
	/// codings that differ between file versions (texts, colours, thickness, extrusion) are left
	/// to the subclasses; <see cref="Create"/> picks the one for a version.
	/// </summary>
	internal abstract class DwgPrimitiveReader : DwgBitReader
	{
		private Stream stream_;
		private long bytePosition_;
		private int bitIndex_;
		private int currentByte_ = -1;
		private uint dataEnd_;
		private bool isModified_;
		private string name_;
		private Encoding textEncoding_;

		protected DwgPrimitiveReader( DwgReader reader, Stream stream )
		{
			stream_ = stream;
			textEncoding_ = reader != null ? reader.Encoding : Encoding.GetEncoding( 1252 );
		}

		/// <summary>
		/// The reader for the coding of <paramref name="version"/> over <paramref name="stream"/>.
		/// </summary>
		public static DwgBitReader Create( DxfVersion version, DwgReader reader, Stream stream, bool flag )
		{
			if ( version < DxfVersion.Dxf15 )
			{
				return new DwgValueReader( reader, stream );
			}
			if ( version < DxfVersion.Dxf18 )
			{
				return new DwgFlaggedValueReader( reader, stream );
			}
			if ( version < DxfVersion.Dxf21 )
			{
				return new EntityColorReader( reader, stream );
			}
			if ( version == DxfVersion.Dxf21 )
			{
				return new UnicodeTextReader( reader, stream );
			}
			return new CompressedValueReader( reader, stream );
		}

		public static DwgBitReader CreateReader( DxfVersion version, Stream stream )
		{
			return Create( version, null, stream, false );
		}

		#region Version-dependent codings

		public abstract Vector3D ReadVector3D();

		public abstract Vector3D ReadNormal();

		public abstract double ReadThickness();

		/// <summary>
		/// The colour coding of the version, names read from <paramref name="stringReader"/>.
		/// </summary>
		public abstract Color ReadIndexedColor( DwgBitReader stringReader );

		/// <summary>
		/// The colour with its 32-bit value, flags and names, names read from
		/// <paramref name="stringReader"/>.
		/// </summary>
		public abstract Color ReadColor( DwgBitReader stringReader );

		public abstract void ReadEntityColorAndTransparency( out EntityColor color, out Transparency transparency, out bool flag );

		public abstract string ReadString();

		public abstract string ReadCodePageString();

		/// <summary>
		/// The short that versions from 2010 on store in a mode of two bits; a bit short before.
		/// </summary>
		public virtual short ReadModalShort()
		{
			return ReadBitShort();
		}

		public virtual long ReadCompressedLong()
		{
			long value = 0;
			int count = ( ReadBit() ? 4 : 0 ) | ( ReadBit() ? 2 : 0 ) | ( ReadBit() ? 1 : 0 );
			for ( int i = 0; i < count; i++ )
			{
				value |= (long)ReadRawByte() << ( 8 * i );
			}
			return value;
		}

		/// <summary>
		/// Reads the size of an object's text data, stored in 16-bit words that end before
		/// <paramref name="endPosition"/> and are read backwards: 15 bits of the size each, the
		/// high bit telling that one more word comes before. Returns the position of the first word
		/// read last and the size.
		/// </summary>
		protected virtual void ReadExtendedOffset( long endPosition, out long position, out long offset )
		{
			position = endPosition - 16;
			SetPosition( position );
			offset = (ushort)ReadRawShort();
			if ( ( offset & 0x8000 ) != 0 )
			{
				position -= 16;
				SetPosition( position );
				offset = ( offset & 0x7FFF ) | ( (long)( (ushort)ReadRawShort() & 0x7FFF ) << 15 );
			}
		}

		#endregion

		#region Stream and position

		public Stream BaseStream => stream_;

		public long Position
		{
			get { return bytePosition_; }
			set
			{
				SetPosition( value * 8 );
				stream_.Position = value;
			}
		}

		public uint DataEnd
		{
			set { dataEnd_ = value; }
		}

		public int BitIndex => bitIndex_;

		public bool IsModified
		{
			get { return isModified_; }
			set { isModified_ = value; }
		}

		public Encoding TextEncoding
		{
			get { return textEncoding_; }
			set { textEncoding_ = value; }
		}

		public void SetName( string name )
		{
			name_ = name;
		}

		public void WriteFromStream( Stream stream, uint lengthInBits )
		{
			stream_ = stream;
			dataEnd_ = lengthInBits;
			SetPosition( 0 );
		}

		public long GetBitPosition()
		{
			return bytePosition_ * 8 + bitIndex_;
		}

		public void SetPosition( long bitPosition )
		{
			bytePosition_ = bitPosition >> 3;
			bitIndex_ = (int)( bitPosition & 7 );
			currentByte_ = -1;
		}

		public long AdvancePosition( long endBitPosition )
		{
			SetPosition( endBitPosition );
			if ( !ReadBit() )
			{
				return endBitPosition;
			}
			ReadExtendedOffset( endBitPosition, out long position, out long size );
			long start = position - size;
			SetPosition( start );
			return start;
		}

		public void SkipBytes( int count )
		{
			SetPosition( GetBitPosition() + count * 8L );
		}

		public void ResetShift()
		{
			if ( bitIndex_ != 0 )
				SetPosition( ( bytePosition_ + 1 ) * 8 );
		}

		private int CurrentByte()
		{
			if ( currentByte_ < 0 )
			{
				if ( stream_.Position != bytePosition_ )
				{
					stream_.Position = bytePosition_;
				}
				currentByte_ = stream_.ReadByte();
				if ( currentByte_ < 0 )
				{
					throw new DxfException( "The DWG data ends before the value." );
				}
			}
			return currentByte_;
		}

		private void NextByte()
		{
			bytePosition_++;
			currentByte_ = -1;
		}

		#endregion

		#region Raw values

		public bool ReadBit()
		{
			bool value = ( ( CurrentByte() >> ( 7 - bitIndex_ ) ) & 1 ) != 0;
			if ( ++bitIndex_ == 8 )
			{
				bitIndex_ = 0;
				NextByte();
			}
			return value;
		}

		public bool ReadBoolean()
		{
			return ReadBit();
		}

		public byte ReadBitPair()
		{
			return (byte)( ( ReadBit() ? 2 : 0 ) | ( ReadBit() ? 1 : 0 ) );
		}

		public byte ReadByte()
		{
			int high = CurrentByte();
			NextByte();
			if ( bitIndex_ == 0 )
			{
				return (byte)high;
			}
			return (byte)( ( high << bitIndex_ ) | ( CurrentByte() >> ( 8 - bitIndex_ ) ) );
		}

		public byte ReadRawByte()
		{
			return ReadByte();
		}

		public byte[] ReadBytes( int count )
		{
			byte[] bytes = new byte[count];
			ReadBytes( bytes, 0, count, true );
			return bytes;
		}

		public void ReadBytes( byte[] buffer, int offset, int count, bool flag )
		{
			for ( int i = 0; i < count; i++ )
			{
				buffer[offset + i] = ReadByte();
			}
		}

		public void ReadBytes( int count, PagedMemoryStream target )
		{
			for ( int i = 0; i < count; i++ )
			{
				target.WriteByte( ReadByte() );
			}
		}

		public uint ReadUInt32From( PagedMemoryStream target )
		{
			long bits = dataEnd_ - GetBitPosition();
			if ( bits <= 0 )
			{
				return 0;
			}
			for ( long i = 0; i < bits / 8; i++ )
			{
				target.WriteByte( ReadByte() );
			}
			int rest = (int)( bits % 8 );
			if ( rest > 0 )
			{
				int last = 0;
				for ( int i = 0; i < rest; i++ )
				{
					last |= ( ReadBit() ? 1 : 0 ) << ( 7 - i );
				}
				target.WriteByte( (byte)last );
			}
			return (uint)bits;
		}

		private byte[] ReadRaw( int count )
		{
			return ReadBytes( count );
		}

		public short ReadRawShort()
		{
			return LittleEndianBitConverter.ToInt16( ReadRaw( 2 ) );
		}

		public short ReadRawInt16()
		{
			return ReadModalShort();
		}

		public int ReadRawInt32()
		{
			return LittleEndianBitConverter.ToInt32( ReadRaw( 4 ) );
		}

		public uint ReadRawUInt32()
		{
			return (uint)ReadRawInt32();
		}

		public ulong ReadRawUInt64()
		{
			return LittleEndianBitConverter.ToUInt64( ReadRaw( 8 ) );
		}

		public double ReadRawDouble()
		{
			return LittleEndianBitConverter.ToDouble( ReadRaw( 8 ) );
		}

		public Point2D ReadRawPoint2D()
		{
			return new Point2D( ReadRawDouble(), ReadRawDouble() );
		}

		public Point3D ReadRawPoint3D()
		{
			return new Point3D( ReadRawDouble(), ReadRawDouble(), ReadRawDouble() );
		}

		public Vector2D ReadRawVector2D()
		{
			return new Vector2D( ReadRawDouble(), ReadRawDouble() );
		}

		public Vector3D ReadRawVector3D()
		{
			return new Vector3D( ReadRawDouble(), ReadRawDouble(), ReadRawDouble() );
		}

		#endregion

		#region Bit-coded values

		/// <summary>
		/// Code 0: a raw short follows; 1: an unsigned byte; 2: the value 0; 3: the value 256.
		/// </summary>
		public short ReadBitShort()
		{
			switch ( ReadBitPair() )
			{
				case 0:
					return ReadRawShort();
				case 1:
					return ReadRawByte();
				case 2:
					return 0;
				default:
					return 256;
			}
		}

		public short ReadInt16()
		{
			return ReadBitShort();
		}

		/// <summary>
		/// Code 0: a raw long follows; 1: an unsigned byte; 2: the value 0.
		/// </summary>
		public int ReadBitLong()
		{
			switch ( ReadBitPair() )
			{
				case 0:
					return ReadRawInt32();
				case 1:
					return ReadRawByte();
				case 2:
					return 0;
				default:
					throw new DxfException( "A bit long with code 3 in the DWG data." );
			}
		}

		public int ReadInt32()
		{
			return ReadBitLong();
		}

		public long ReadInt64()
		{
			return ReadCompressedLong();
		}

		public ulong ReadUInt64()
		{
			return (ulong)ReadCompressedLong();
		}

		/// <summary>
		/// Code 0: a raw double follows; 1: the value 1.0; 2: the value 0.0.
		/// </summary>
		public double ReadBitDouble()
		{
			switch ( ReadBitPair() )
			{
				case 0:
					return ReadRawDouble();
				case 1:
					return 1.0;
				case 2:
					return 0.0;
				default:
					throw new DxfException( "A bit double with code 3 in the DWG data." );
			}
		}

		public double ReadDouble()
		{
			return ReadBitDouble();
		}

		/// <summary>
		/// Code 0: the default; 1: four bytes replace the default's lowest four; 2: six bytes
		/// replace its lowest six, bytes 4 and 5 first; 3: a raw double.
		/// </summary>
		public double ReadDoubleWithDefault( double defaultValue )
		{
			byte[] bytes;
			switch ( ReadBitPair() )
			{
				case 0:
					return defaultValue;
				case 1:
					bytes = LittleEndianBitConverter.GetBytes( defaultValue );
					ReadBytes( bytes, 0, 4, true );
					return LittleEndianBitConverter.ToDouble( bytes );
				case 2:
					bytes = LittleEndianBitConverter.GetBytes( defaultValue );
					ReadBytes( bytes, 4, 2, true );
					ReadBytes( bytes, 0, 4, true );
					return LittleEndianBitConverter.ToDouble( bytes );
				default:
					return ReadRawDouble();
			}
		}

		public Point2D ReadPoint2D()
		{
			return new Point2D( ReadBitDouble(), ReadBitDouble() );
		}

		public Point2D ReadPoint2DWithDefault( Point2D defaultValue )
		{
			return new Point2D( ReadDoubleWithDefault( defaultValue.X ), ReadDoubleWithDefault( defaultValue.Y ) );
		}

		public Point3D ReadPoint3D()
		{
			return new Point3D( ReadBitDouble(), ReadBitDouble(), ReadBitDouble() );
		}

		public Point3D ReadPoint3DWithDefault( Point3D defaultValue )
		{
			return new Point3D( ReadDoubleWithDefault( defaultValue.X ), ReadDoubleWithDefault( defaultValue.Y ), ReadDoubleWithDefault( defaultValue.Z ) );
		}

		public Vector2D ReadVector2D()
		{
			return new Vector2D( ReadBitDouble(), ReadBitDouble() );
		}

		/// <summary>
		/// Julian day number and milliseconds of the day, two bit longs.
		/// </summary>
		public DateTime ReadDateTime()
		{
			int julianDay = ReadBitLong();
			int milliseconds = ReadBitLong();
			DateTime date = DateTimeConverter.GetDateFromJulianDayNumber( julianDay );
			return date == DateTime.MaxValue ? date : date.AddMilliseconds( milliseconds );
		}

		public DxfTimeSpan ReadTimeSpan()
		{
			return new DxfTimeSpan( ReadBitLong(), ReadBitLong() );
		}

		#endregion

		#region Colours and texts

		public Color ReadColor()
		{
			return ReadIndexedColor( this );
		}

		public Color ReadColorFrom( DwgBitReader reader )
		{
			return ReadIndexedColor( reader );
		}

		public Color ReadColorFrom()
		{
			return ReadIndexedColor( this );
		}

		public Color ReadTrueColor( DwgBitReader reader )
		{
			return ReadColor( reader );
		}

		public Color ReadTrueColor()
		{
			return ReadColor( this );
		}

		public void ReadColorAndTransparency( out EntityColor color, out Transparency transparency, out bool hasTransparency )
		{
			ReadEntityColorAndTransparency( out color, out transparency, out hasTransparency );
		}

		public string ReadTextString()
		{
			return ReadString();
		}

		#endregion

		#region Handles

		/// <summary>
		/// The reference code in the high four bits of a byte, the number of handle bytes in its
		/// low four, then the bytes, highest first. Codes 6, 8, 10 and 12 give the handle relative
		/// to the owner's: one more, one less, the value more or the value less.
		/// </summary>
		public ulong ReadHandleReference( ulong ownerHandle, bool resolveRelative, out ReferenceType referenceType )
		{
			byte header = ReadByte();
			int code = header >> 4;
			ulong value = 0;
			for ( int i = header & 0x0F; i > 0; i-- )
			{
				value = ( value << 8 ) | ReadByte();
			}
			switch ( (HandleReferenceCode)code )
			{
				case HandleReferenceCode.SoftOwnership:
					referenceType = ReferenceType.SoftOwnershipReference;
					break;
				case HandleReferenceCode.HardOwnership:
					referenceType = ReferenceType.HardOwnershipReference;
					break;
				case HandleReferenceCode.HardPointer:
					referenceType = ReferenceType.HardPointerReference;
					break;
				default:
					referenceType = ReferenceType.SoftPointerReference;
					break;
			}
			if ( resolveRelative )
			{
				switch ( (HandleReferenceCode)code )
				{
					case HandleReferenceCode.OwnerPlusOne:
						return ownerHandle + 1;
					case HandleReferenceCode.OwnerMinusOne:
						return ownerHandle - 1;
					case HandleReferenceCode.OwnerPlusOffset:
						return ownerHandle + value;
					case HandleReferenceCode.OwnerMinusOffset:
						return ownerHandle - value;
				}
			}
			return value;
		}

		public ulong ReadHandleReference( ulong ownerHandle, bool resolveRelative )
		{
			return ReadHandleReference( ownerHandle, resolveRelative, out ReferenceType referenceType );
		}

		public ulong ReadHandleReference( bool resolveRelative )
		{
			return ReadHandleReference( 0, resolveRelative );
		}

		public ulong ReadHandle()
		{
			return ReadHandleReference( false );
		}

		public ulong ReadHandleValue()
		{
			return ReadHandleReference( false );
		}

		#endregion
	}
}
