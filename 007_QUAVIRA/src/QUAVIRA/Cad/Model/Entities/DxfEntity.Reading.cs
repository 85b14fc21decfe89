using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Builders;

namespace QUAVIRA.Cad.Model.Entities
{
	public abstract partial class DxfEntity
	{
		/// <summary>
		/// Reads the current DXF group when it is one every entity has (layer, line type, colour
		/// and the like) into <paramref name="builder"/> and moves past it; false when it is none
		/// of them.
		/// </summary>
		internal bool ReadCommonGroup( DxfReader reader, HandledObjectBuilder builder )
		{
			return reader.TryReadCommonGroup( (EntityBuilder)builder );
		}

		/// <summary>
		/// Writes DXF groups of the entity that follow its standard ones (before any entities
		/// that belong to it, such as attributes or vertices); an entity has none unless a
		/// derived class writes some.
		/// </summary>
		internal virtual void WriteCustomData( DxfWriter writer )
		{
		}
	}
}
