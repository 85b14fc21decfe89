/*
 * Writes the references every object adds after the base ones: a soft pointer to its owner, its
 * persistent reactors, then its extension dictionary. It also supplies the object's builder.
 */
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.IO.Dwg;

namespace QUAVIRA.Cad.Model.Objects
{
	public abstract partial class DxfObject
	{
		/// <summary>
		/// Writes the references to handled objects.
		/// </summary>
		/// <param name="writer"></param>
		/// <param name="handled"></param>
		internal override void WriteReferences( DwgEntityWriter writer, bool handled )
		{
			base.WriteReferences( writer, handled );
			writer.WriteReference( ReferenceType.SoftPointerReference, this, this.OwnerObjectSoftReference );
			writer.WritePersistentReactors( this );
			writer.WriteExtensionDictionary( this.ExtensionDictionary );
		}

		internal override HandledObjectBuilder CreateBuilder( FileFormat fileFormat )
		{
			// The file format is ignored, so each format gets the same builder.
			return new ObjectBuilder( this );
		}
	}
}
