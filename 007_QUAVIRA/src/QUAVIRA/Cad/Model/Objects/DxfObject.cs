using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.IO.Dwg;

namespace QUAVIRA.Cad.Model.Objects
{
	/// <summary>
	/// Base class for non-graphical entities.
	/// </summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling" )]
	public abstract class DxfObject : DxfHandledObject
	{
		/// <summary>
		/// Gets the type of the object as a string, an all caps string that
		/// corresponds to the entity name in the DXF/DWG file.
		/// </summary>
		public abstract string ObjectType
		{
			get;
		}

		/// <summary>
		/// Gets the class name of the object as used in the AutoCAD DXF format.
		/// </summary>
		public abstract string AcClass
		{
			get;
		}

		/// <summary>
		/// Accepts the specified visitor (visitor pattern).
		/// </summary>
		/// <param name="visitor"></param>
		public abstract void Accept(IObjectVisitor visitor);

		/// <summary>
		/// Checks whether the model header enables this object.
		/// </summary>
		/// <param name="model"></param>
		/// <returns></returns>
		internal override bool IsEnabledInHeader( DxfModel model )
		{
			// Every object shares the header's single objects switch; subclasses override this to
			// add their own condition.
			return model.Header.ObjectsEnabled;
		}

		/// <summary>
		/// Writes the references to handled objects.
		/// </summary>
		/// <param name="writer"></param>
		/// <param name="handled"></param>
		internal override void WriteReferences( DwgEntityWriter writer, bool handled )
		{
			// The base writes its own references first, so the owner soft pointer, reactors and
			// extension dictionary follow in this order in the binary record.
			base.WriteReferences( writer, handled );
			writer.WriteReference( ReferenceType.SoftPointerReference, this, this.OwnerObjectSoftReference );
			writer.WritePersistentReactors( this );
			writer.WriteExtensionDictionary( this.ExtensionDictionary );
		}

		internal override HandledObjectBuilder CreateBuilder( FileFormat fileFormat )
		{
			// One builder type serves every object, whatever the file format passed in.
			return new ObjectBuilder( this );
		}

		protected DxfObject()
		{
		}
	}
}
