using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Builders;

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
		/// Writes the common entity groups, then the entity's own.
		/// </summary>
		internal override void WriteDxf( DxfWriter writer )
		{
			writer.WriteEntityHeader( this );
			base.WriteDxf( writer );
		}
	}
}
