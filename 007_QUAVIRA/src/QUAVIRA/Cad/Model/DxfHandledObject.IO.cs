using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.IO.Dwg;

namespace QUAVIRA.Cad.Model
{
	/// <summary>
	/// The members through which a handled object reads and writes itself. The readers and
	/// writers call ReadDxf, WriteDxf, ReadDwg, WriteDwg, GetDxfClass and IsEnabledInHeader; the
	/// objects override them, some under other names (ReadDxfData, GetOrAddClass, ...). Each
	/// called member hands on to those other names, so that an override under any of them runs.
	/// </summary>
	public partial class DxfHandledObject
	{
		/// <summary>
		/// Creates the builder that resolves the references read for this object.
		/// </summary>
		internal virtual HandledObjectBuilder CreateBuilder( FileFormat fileFormat )
		{
			return new HandledObjectBuilder( this );
		}

		/// <summary>
		/// The DWG reader's name for <see cref="CreateBuilder"/>.
		/// </summary>
		internal HandledObjectBuilder CreateObjectBuilder( FileFormat fileFormat ) => CreateBuilder( fileFormat );

		/// <summary>
		/// The DWG reader's name for <see cref="ReadDwg"/>.
		/// </summary>
		internal void Read( DwgEntityReader reader, HandledObjectBuilder builder ) => ReadDwg( reader, builder );

		/// <summary>
		/// Puts an object that was read into its owner once the owner is known; entities go into
		/// the entities of their block.
		/// </summary>
		internal virtual void ApplyOwnership( DxfModel model, DxfReaderBase reader )
		{
		}

		/// <summary>
		/// Reads the object's own DXF groups, up to the next group 0.
		/// </summary>
		internal virtual void ReadDxf( DxfReader reader, HandledObjectBuilder builder ) => ReadDxfData( reader, builder );
		internal virtual void ReadDxfData( DxfReader reader, HandledObjectBuilder builder ) => ReadDxfFields( reader, builder );
		internal virtual void ReadDxfFields( DxfReader reader, HandledObjectBuilder builder ) => ReadDxfSection( reader, builder );
		internal virtual void ReadDxfSection( DxfReader reader, HandledObjectBuilder builder ) => ReadDxfSettings( reader, builder );
		internal virtual void ReadDxfSettings( DxfReader reader, HandledObjectBuilder builder )
		{
		}

		/// <summary>
		/// Writes the object's own DXF groups.
		/// </summary>
		internal virtual void WriteDxf( DxfWriter writer ) => WriteDxfData( writer );
		internal virtual void WriteDxfData( DxfWriter writer ) => WriteDxfFields( writer );
		internal virtual void WriteDxfFields( DxfWriter writer ) => WriteDxfSection( writer );
		internal virtual void WriteDxfSection( DxfWriter writer ) => WriteDxfSettings( writer );
		internal virtual void WriteDxfSettings( DxfWriter writer )
		{
		}

		/// <summary>
		/// Reads the object's own DWG data.
		/// </summary>
		internal virtual void ReadDwg( DwgEntityReader reader, HandledObjectBuilder builder ) => ReadDwgData( reader, builder );
		internal virtual void ReadDwgData( DwgEntityReader reader, HandledObjectBuilder builder ) => ReadDwgFields( reader, builder );
		internal virtual void ReadDwgFields( DwgEntityReader reader, HandledObjectBuilder builder ) => ReadDwgSection( reader, builder );
		internal virtual void ReadDwgSection( DwgEntityReader reader, HandledObjectBuilder builder ) => ReadDwgSettings( reader, builder );
		internal virtual void ReadDwgSettings( DwgEntityReader reader, HandledObjectBuilder builder )
		{
		}

		/// <summary>
		/// Writes the object's own DWG data.
		/// </summary>
		internal virtual void WriteDwg( DwgEntityWriter writer, bool flag ) => WriteDwgData( writer, flag );
		internal virtual void WriteDwgData( DwgEntityWriter writer, bool flag )
		{
		}

		internal void WriteDwgData( DwgEntityWriter writer ) => WriteDwgData( writer, false );

		/// <summary>
		/// Starts the DWG record of a non-entity object, as DwgEntityWriter.WriteObject does: the
		/// object's handle registered, the record emptied, its type, the size reserved from 2000 to
		/// 2007, its handle and its extended data, then the size reserved for R13 and R14.
		/// <paramref name="hasChild"/> asks nothing more of the record.
		/// </summary>
		internal void WriteHandle( DwgEntityWriter writer, short typeCode, bool hasChild )
		{
			DwgBitWriter stream = writer.RecordWriter;
			writer.RegisterHandle( this );
			stream.Reset();
			stream.WriteBitShortChecked( typeCode );
			if ( writer.Version > DxfVersion.Dxf14 && writer.Version < DxfVersion.Dxf24 )
			{
				writer.WriteRecordEnd();
			}
			stream.WriteHandleReference( null, Handle );
			if ( HasExtendedData )
			{
				foreach ( DxfExtendedData extendedData in ExtendedDataCollection )
				{
					writer.WriteExtendedData( extendedData );
				}
			}
			stream.WriteBitShort( 0 );
			if ( writer.Version <= DxfVersion.Dxf14 )
			{
				writer.WriteRecordEnd();
			}
		}

		/// <summary>
		/// The count of the object's reactors, whose handles follow its data, and the bits telling
		/// that it has no extension dictionary (from 2004 on) and no binary data (from 2013 on).
		/// </summary>
		internal void WriteObjectHandleChain( DwgEntityWriter writer )
		{
			DwgBitWriter stream = writer.RecordWriter;
			stream.WriteBitLong( ManagesReactors ? PersistentReactors.Count : 0 );
			if ( writer.Version >= DxfVersion.Dxf18 )
			{
				stream.WriteBit( ExtensionDictionary == null );
			}
			if ( writer.Version > DxfVersion.Dxf24 )
			{
				stream.WriteBit( false );
			}
		}

		/// <summary>
		/// Writes the handles this object refers to, after its data.
		/// </summary>
		internal virtual void WriteReferences( DwgEntityWriter writer, bool handled )
		{
		}

		/// <summary>
		/// The type code of the object in a DWG file.
		/// </summary>
		internal virtual short GetObjectTypeCode( DxfWriter2 writer ) => GetTypeCode( writer );
		internal virtual short GetTypeCode( DxfWriter2 writer ) => GetClassTypeCode( writer );
		internal virtual short GetClassTypeCode( DxfWriter2 writer ) => GetDwgTypeCode( writer );
		internal virtual short GetDwgTypeCode( DxfWriter2 writer ) => 0;

		/// <summary>
		/// Registers the objects this object refers to with the writer, so that they are written
		/// too.
		/// </summary>
		internal virtual void ResolveReferences( DxfWriter2 writer ) => CollectReferences( writer );
		internal virtual void CollectReferences( DxfWriter2 writer )
		{
		}

		/// <summary>
		/// Reads the data that this object keeps in its extension dictionary.
		/// </summary>
		internal virtual void ReadExtensionData( DxfModel model, DxfReaderBase reader )
		{
		}

		/// <summary>
		/// Writes the data that this object keeps in its extension dictionary.
		/// </summary>
		internal virtual void WriteExtensionData( DxfWriter2 writer )
		{
		}

		/// <summary>
		/// Writes the extended data at the end of the object's DXF record: per application its
		/// name (group 1001) and its values.
		/// </summary>
		internal void WriteExtensionData( DxfWriter writer )
		{
			if ( !HasExtendedData )
			{
				return;
			}
			foreach ( DxfExtendedData extendedData in ExtendedDataCollection )
			{
				writer.WriteValue( 1001, extendedData.AppId.Name );
				foreach ( IExtendedDataValue value in extendedData.Values )
				{
					value.Accept( writer.Options );
				}
			}
		}

	}
}
