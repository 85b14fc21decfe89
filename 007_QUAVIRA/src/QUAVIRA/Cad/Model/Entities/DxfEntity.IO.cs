using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.IO.Dwg;

namespace QUAVIRA.Cad.Model.Entities
{
	public abstract partial class DxfEntity
	{
		/// <summary>
		/// An entity's references are resolved by an entity builder.
		/// </summary>
		internal override HandledObjectBuilder CreateBuilder( FileFormat fileFormat )
		{
			return new EntityBuilder( this );
		}

		/// <summary>
		/// Adds the entity to the entities of the block that owns it, when they lack it.
		/// </summary>
		internal override void ApplyOwnership( DxfModel model, DxfReaderBase reader )
		{
			Tables.DxfBlock block = OwnerObjectSoftReference as Tables.DxfBlock;
			if ( block != null && !block.Entities.Contains( this ) )
			{
				block.Entities.Add( this );
			}
		}

		/// <summary>
		/// Writes the common entity groups, then the entity's own.
		/// </summary>
		internal override void WriteDxf( DxfWriter writer )
		{
			writer.WriteEntityCommon( this );
			base.WriteDxf( writer );
		}

		/// <summary>
		/// Reads a DXF group of the entity's own, one the DXF reader's common entity groups don't
		/// cover, and moves past it; false, without moving, for a group the entity doesn't take.
		/// An entity takes none unless a derived class does.
		/// </summary>
		internal virtual bool TryReadDxfGroup( DxfReader reader, EntityBuilder builder )
		{
			return false;
		}

		/// <summary>
		/// Writes the extended data: per application its name (group 1001) and its values.
		/// </summary>
		internal void WriteExtendedData( DxfWriter writer )
		{
			if ( !HasExtendedData )
			{
				return;
			}
			DxfWriter.ExtendedDataVisitor visitor = new DxfWriter.ExtendedDataVisitor( writer );
			foreach ( DxfExtendedData extendedData in ExtendedDataCollection )
			{
				writer.WriteValue( 1001, extendedData.AppId.Name );
				foreach ( IExtendedDataValue value in extendedData.Values )
				{
					value.Accept( visitor );
				}
			}
		}

		/// <summary>
		/// The DWG type code of the entity.
		/// </summary>
		internal short GetEntityType( DxfWriter2 writer ) => GetObjectTypeCode( writer );

		/// <summary>
		/// Writes the extended data of the DWG record, each application's, then a zero size.
		/// </summary>
		internal void WriteXData( DwgEntityWriter writer )
		{
			if ( HasExtendedData )
			{
				foreach ( DxfExtendedData extendedData in ExtendedDataCollection )
				{
					writer.WriteExtendedData( extendedData );
				}
			}
			writer.RecordWriter.WriteBitShort( 0 );
		}

		/// <summary>
		/// Writes the graphics flag of the DWG record: entities here keep no proxy graphics.
		/// </summary>
		internal void WriteGraphicData( DwgEntityWriter writer )
		{
			writer.RecordWriter.WriteBit( false );
		}

		/// <summary>
		/// Reads past the proxy graphics of a DWG record; the entity is drawn from its own data.
		/// </summary>
		internal void ReadGraphicsData( DwgEntityReader reader, HandledObjectBuilder builder, long size )
		{
			reader.CurrentStream.ReadBytes( (int)size );
		}
	}
}
