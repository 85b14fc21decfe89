using System;
using System.Collections.Generic;
using System.IO;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.IO.Dwg;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.IO;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// The data of the entity's own class, kept as read: the bits of its data and text streams
	/// and the objects its handle stream refers to, with the version of the class that wrote
	/// them. An entity of a class this library does not know is read into a proxy entity (when
	/// the configuration says so) and written back from these bits.
	/// </summary>
	public partial class DxfProxyEntity
	{
		private const int BufferSize = 4096;

		/// <summary>
		/// Gets or sets the entity's graphics as its application drew them.
		/// </summary>
		public Objects.ProxyGraphics ProxyGraphics
		{
			get => proxyGraphics_;
			set => proxyGraphics_ = value;
		}

		/// <summary>
		/// Gets or sets the version of the class's data.
		/// </summary>
		public DwgVersion Version
		{
			get => version_;
			set => version_ = value;
		}

		/// <summary>
		/// Gets or sets the maintenance version of the class's data.
		/// </summary>
		public int MaintenanceVersion
		{
			get => maintenanceVersion_;
			set => maintenanceVersion_ = value;
		}

		/// <summary>
		/// Gets or sets whether the class's data is held as DXF groups (else as its own bits).
		/// </summary>
		public bool OriginalCustomObjectDataFormatIsDxf
		{
			get => dataFormatIsDxf_;
			set => dataFormatIsDxf_ = value;
		}

		/// <summary>
		/// Gets the objects the class's data refers to, in the order of its handles.
		/// </summary>
		public IList<DxfObjectTypedReference> ObjectReferences => objectReferences_;

		/// <summary>
		/// Keeps the data of an entity of a class the DWG reader does not know: what is left of
		/// the object after its common entity data (the data bits, the text bits and the handles,
		/// which resolve through <paramref name="builder"/>).
		/// </summary>
		internal void ApplyData( DwgEntityReader reader, EntityBuilder builder, DwgBitReader stream )
		{
			version_ = DwgUtilities.ToDwgVersion( reader.Context.Version );
			maintenanceVersion_ = 0;
			dataFormatIsDxf_ = false;
			CompositeSectionStream sections = stream as CompositeSectionStream;
			if ( sections == null )
				return;
			PagedMemoryStream binary = new PagedMemoryStream( BufferSize, BufferSize );
			binaryDataSizeInBits_ = sections.Primary.ReadUInt32From( binary );
			binaryData_ = ToArray( binary );
			stringData_ = null;
			stringDataSizeInBits_ = 0;
			if ( sections.Secondary != sections.Primary )
			{
				PagedMemoryStream strings = new PagedMemoryStream( BufferSize, BufferSize );
				stringDataSizeInBits_ = sections.Secondary.ReadUInt32From( strings );
				stringData_ = ToArray( strings );
			}
			objectReferences_.Clear();
			while ( sections.Tertiary.BaseStream.Position < sections.Tertiary.BaseStream.Length )
			{
				ReferenceType referenceType;
				ulong handle = sections.Tertiary.ReadHandleReference( 0, true, out referenceType );
				DxfObjectTypedReference reference = new DxfObjectTypedReference( referenceType );
				objectReferences_.Add( reference );
				builder.Children.Add( reference.CreateResolver( handle ) );
			}
		}

		/// <summary>
		/// Writes the entity to DWG: its common entity data, the class number and data version,
		/// then the class's data (re-coded for the file's version when it is held as DXF
		/// groups, else copied bit by bit) and the handles it refers to.
		/// </summary>
		internal void WriteData( DwgEntityWriter writer, bool inBlockAlready )
		{
			writer.WriteEntity( this, inBlockAlready );
			DwgBitWriter record = writer.RecordWriter;
			DxfClass customClass = OriginalCustomObjectClass;
			record.WriteBitLong( customClass == null ? 0 : customClass.ClassNumber );
			if ( writer.Version > DxfVersion.Dxf14 )
			{
				if ( writer.Version > DxfVersion.Dxf27 )
				{
					record.WriteBitShort( (short)version_ );
					record.WriteBitLong( maintenanceVersion_ );
				}
				else
					record.WriteBitLong( (short)version_ | ( maintenanceVersion_ << 16 ) );
				record.WriteBit( dataFormatIsDxf_ );
			}
			if ( dataFormatIsDxf_ && binaryData_ != null )
			{
				ProxyEntityReader reader = new ProxyEntityReader( version_, binaryDataSizeInBits_, CreateReader( writer.Version, binaryData_ ),
					stringDataSizeInBits_, stringData_ == null ? null : CreateReader( writer.Version, stringData_ ), objectReferences_ );
				ProxyEntityWriter dataWriter = new ProxyEntityWriter( record );
				while ( !reader.IsAtEnd )
					dataWriter.Write( reader.ReadNext() );
			}
			else
			{
				WriteBits( record, binaryData_, binaryDataSizeInBits_ );
				if ( stringData_ != null && stringDataSizeInBits_ > 0 )
				{
					if ( record is QUAVIRA.Cad.IO.Dwg.Dwg2007.Dwg2007Writer writer2007 && writer.Version > DxfVersion.Dxf18 )
						WriteBits( writer2007.DataWriter, stringData_, stringDataSizeInBits_ );
					else
						WriteBits( record, stringData_, stringDataSizeInBits_ );
				}
			}
			foreach ( DxfObjectTypedReference reference in objectReferences_ )
				record.WriteHandleReference( reference.ReferenceType, reference.ObjectReference.Value );
		}

		private static DwgBitReader CreateReader( DxfVersion version, byte[] data )
		{
			DwgBitReader reader = DwgPrimitiveReader.CreateReader( version, new MemoryStream( data, false ) );
			reader.SetPosition( 0 );
			return reader;
		}

		private static byte[] ToArray( Stream stream )
		{
			MemoryStream bytes = new MemoryStream();
			stream.Position = 0;
			stream.CopyTo( bytes );
			return bytes.ToArray();
		}

		/// <summary>
		/// Writes the first <paramref name="sizeInBits"/> bits of <paramref name="data"/>: the
		/// whole bytes, then the bits left over, most significant first.
		/// </summary>
		private static void WriteBits( DwgBitWriter writer, byte[] data, long sizeInBits )
		{
			if ( data == null || sizeInBits <= 0 )
				return;
			int byteCount = (int)System.Math.Min( sizeInBits >> 3, data.Length );
			writer.WriteBytes( data, 0, byteCount );
			int restBits = (int)( sizeInBits & 7 );
			if ( restBits != 0 && byteCount < data.Length )
			{
				int value = data[byteCount];
				for ( ; restBits > 0; --restBits )
				{
					writer.WriteBit( ( value & 128 ) != 0 );
					value <<= 1;
				}
			}
		}

		private void CopyDataFrom( DxfProxyEntity other, CloneContext cloneContext )
		{
			proxyGraphics_ = other.proxyGraphics_ == null ? null : (Objects.ProxyGraphics)other.proxyGraphics_.Clone( cloneContext );
			version_ = other.version_;
			maintenanceVersion_ = other.maintenanceVersion_;
			dataFormatIsDxf_ = other.dataFormatIsDxf_;
			binaryData_ = other.binaryData_ == null ? null : (byte[])other.binaryData_.Clone();
			binaryDataSizeInBits_ = other.binaryDataSizeInBits_;
			stringData_ = other.stringData_ == null ? null : (byte[])other.stringData_.Clone();
			stringDataSizeInBits_ = other.stringDataSizeInBits_;
			objectReferences_.Clear();
			foreach ( DxfObjectTypedReference reference in other.objectReferences_ )
				objectReferences_.Add( (DxfObjectTypedReference)reference.Clone( cloneContext ) );
		}

		Objects.ProxyGraphics proxyGraphics_;
		DwgVersion version_;
		int maintenanceVersion_;
		bool dataFormatIsDxf_;
		byte[] binaryData_;
		uint binaryDataSizeInBits_;
		byte[] stringData_;
		uint stringDataSizeInBits_;
		readonly List<DxfObjectTypedReference> objectReferences_ = new List<DxfObjectTypedReference>();

		/// <summary>
		/// Reads the data of a custom class held as DXF groups from its bit streams: each group
		/// is its code (a bit short) and its value, coded by the value type of the code; texts
		/// come from the text stream when there is one, and references from the handles read
		/// with the object (in order) or else from the data itself.
		/// </summary>
		internal class ProxyEntityReader
		{
			private readonly DwgVersion version_;
			private readonly long binaryDataSizeInBits_;
			private readonly DwgBitReader binaryReader_;
			private readonly uint stringDataSizeInBits_;
			private readonly DwgBitReader stringReader_;
			private readonly IList<DxfObjectTypedReference> objectReferences_;
			private int nextReference_;

			/// <summary>
			/// A reader of <paramref name="binaryDataSizeInBits"/> bits of
			/// <paramref name="binaryReader"/> (texts from <paramref name="stringReader"/> when
			/// not null).
			/// </summary>
			public ProxyEntityReader( DwgVersion version, long binaryDataSizeInBits, DwgBitReader binaryReader,
				uint stringDataSizeInBits, DwgBitReader stringReader, IList<DxfObjectTypedReference> objectReferences )
			{
				version_ = version;
				binaryDataSizeInBits_ = binaryDataSizeInBits;
				binaryReader_ = binaryReader;
				stringDataSizeInBits_ = stringDataSizeInBits;
				stringReader_ = stringReader;
				objectReferences_ = objectReferences;
			}

			/// <summary>
			/// Whether the data is read to its end.
			/// </summary>
			public bool IsAtEnd => binaryReader_ == null || binaryReader_.GetBitPosition() + 16 > binaryDataSizeInBits_;

			/// <summary>
			/// Reads the next group.
			/// </summary>
			public GroupValue ReadNext()
			{
				int code = binaryReader_.ReadBitShort();
				GroupValueType type = DxfGroupCodeTable.GetValueType( code );
				switch ( type )
				{
					case GroupValueType.String:
					case GroupValueType.HandleAsString:
						return new GroupValue( code, ( stringReader_ != null && stringDataSizeInBits_ > 0 ? stringReader_ : binaryReader_ ).ReadString() );
					case GroupValueType.Double:
						return new GroupValue( code, binaryReader_.ReadBitDouble() );
					case GroupValueType.Point3D:
						{
							double x = binaryReader_.ReadBitDouble();
							double y = binaryReader_.ReadBitDouble();
							double z = binaryReader_.ReadBitDouble();
							return new GroupValue( code, new Point3D( x, y, z ) );
						}
					case GroupValueType.UInt16:
					case GroupValueType.Int16:
						return new GroupValue( code, binaryReader_.ReadBitShort() );
					case GroupValueType.Int32:
						return new GroupValue( code, binaryReader_.ReadBitLong() );
					case GroupValueType.Int64:
						return new GroupValue( code, (long)binaryReader_.ReadRawUInt64() );
					case GroupValueType.Byte:
						return new GroupValue( code, binaryReader_.ReadByte() );
					case GroupValueType.Bool:
						return new GroupValue( code, binaryReader_.ReadBit() );
					case GroupValueType.ByteArray:
						{
							int length = binaryReader_.ReadBitLong();
							return new GroupValue( code, binaryReader_.ReadBytes( length ) );
						}
					case GroupValueType.Handle:
						return new GroupValue( code, binaryReader_.ReadRawUInt64() );
					case GroupValueType.ObjectId:
					case GroupValueType.SoftPointer:
					case GroupValueType.HardPointer:
					case GroupValueType.SoftOwner:
					case GroupValueType.HardOwner:
						if ( objectReferences_ != null && nextReference_ < objectReferences_.Count )
							return new GroupValue( code, objectReferences_[nextReference_++].ObjectReference );
						return new GroupValue( code, new DxfObjectReference( binaryReader_.ReadHandleReference( 0, false ) ) );
					default:
						return new GroupValue( code, null );
				}
			}
		}

		/// <summary>
		/// Writes groups in the coding <see cref="ProxyEntityReader"/> reads: the code as a bit
		/// short, then the value by the value type of the code (texts through the writer's text
		/// stream, references through its handle stream).
		/// </summary>
		internal class ProxyEntityWriter
		{
			private readonly DwgBitWriter writer_;

			/// <summary>
			/// A writer to <paramref name="writer"/>.
			/// </summary>
			public ProxyEntityWriter( DwgBitWriter writer )
			{
				writer_ = writer;
			}

			/// <summary>
			/// Writes <paramref name="group"/>.
			/// </summary>
			public void Write( GroupValue group )
			{
				int code = group.GroupCode;
				object value = group.Value;
				writer_.WriteBitShort( (short)code );
				switch ( DxfGroupCodeTable.GetValueType( code ) )
				{
					case GroupValueType.String:
					case GroupValueType.HandleAsString:
						writer_.WriteString( value == null ? string.Empty : Convert.ToString( value, System.Globalization.CultureInfo.InvariantCulture ) );
						break;
					case GroupValueType.Double:
						writer_.WriteBitDouble( Convert.ToDouble( value, System.Globalization.CultureInfo.InvariantCulture ) );
						break;
					case GroupValueType.Point3D:
						{
							Point3D point = value is Point3D p ? p : value is Point2D p2 ? new Point3D( p2.X, p2.Y, 0.0 ) : Point3D.Zero;
							writer_.WriteBitDouble( point.X );
							writer_.WriteBitDouble( point.Y );
							writer_.WriteBitDouble( point.Z );
							break;
						}
					case GroupValueType.UInt16:
					case GroupValueType.Int16:
						writer_.WriteBitShort( unchecked( (short)Convert.ToInt32( value, System.Globalization.CultureInfo.InvariantCulture ) ) );
						break;
					case GroupValueType.Int32:
						writer_.WriteBitLong( unchecked( (int)Convert.ToInt64( value, System.Globalization.CultureInfo.InvariantCulture ) ) );
						break;
					case GroupValueType.Int64:
						writer_.WriteRawUInt64( unchecked( (ulong)Convert.ToInt64( value, System.Globalization.CultureInfo.InvariantCulture ) ) );
						break;
					case GroupValueType.Byte:
						writer_.WriteByte( Convert.ToByte( value, System.Globalization.CultureInfo.InvariantCulture ) );
						break;
					case GroupValueType.Bool:
						writer_.WriteBit( Convert.ToBoolean( value, System.Globalization.CultureInfo.InvariantCulture ) );
						break;
					case GroupValueType.ByteArray:
						{
							byte[] bytes = value as byte[] ?? new byte[0];
							writer_.WriteBitLong( bytes.Length );
							writer_.WriteBytes( bytes );
							break;
						}
					case GroupValueType.Handle:
						writer_.WriteRawUInt64( value is ulong handle ? handle : Convert.ToUInt64( value, System.Globalization.CultureInfo.InvariantCulture ) );
						break;
					case GroupValueType.ObjectId:
					case GroupValueType.SoftPointer:
					case GroupValueType.HardPointer:
					case GroupValueType.SoftOwner:
					case GroupValueType.HardOwner:
						{
							ReferenceType referenceType = GetReferenceType( DxfGroupCodeTable.GetValueType( code ) );
							DxfObjectReference reference = value as DxfObjectReference;
							if ( reference != null )
								writer_.WriteHandleReference( referenceType, reference.Value );
							else
								writer_.WriteHandleReference( referenceType, value == null ? 0UL : Convert.ToUInt64( value, System.Globalization.CultureInfo.InvariantCulture ) );
							break;
						}
				}
			}

			private static ReferenceType GetReferenceType( GroupValueType type )
			{
				switch ( type )
				{
					case GroupValueType.SoftPointer:
						return ReferenceType.SoftPointerReference;
					case GroupValueType.HardPointer:
						return ReferenceType.HardPointerReference;
					case GroupValueType.SoftOwner:
						return ReferenceType.SoftOwnershipReference;
					case GroupValueType.HardOwner:
						return ReferenceType.HardOwnershipReference;
					default:
						return ReferenceType.Unknown;
				}
			}
		}
	}
}
