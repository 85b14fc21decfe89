using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Builders;

namespace QUAVIRA.Cad.Model.Objects.Associations
{
	/// <summary>
	/// The body of an association dependency: the data an associative object keeps on what it
	/// depends on. The base reads and writes its own DXF section (a version); the derived bodies
	/// add theirs.
	/// </summary>
	public abstract class DxfAssocDependencyBody : DxfObject
	{
		/// <summary>
		/// The subclass marker of the base section.
		/// </summary>
		internal const string AcClassName = "AcDbAssocDependencyBody";

		/// <summary>
		/// The object type name.
		/// </summary>
		public override string ObjectType => "ACDBASSOCDEPENDENCYBODY";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => AcClassName;

		/// <summary>
		/// The object visitors have no case for dependency bodies.
		/// </summary>
		public override void Accept( IObjectVisitor visitor )
		{
		}

		/// <summary>
		/// Reads the object's DXF sections (the derived bodies read theirs).
		/// </summary>
		internal virtual void ReadDxfSections( DxfReader r, ObjectBuilder b )
		{
			ReadAssocDependencyBodyData( r, b );
		}

		/// <summary>
		/// Reads the base section: its marker and the version (90).
		/// </summary>
		internal void ReadAssocDependencyBodyData( DxfReader r, ObjectBuilder b )
		{
			r.ExpectString( AcClassName );
			version_ = r.ReadInt( 90 );
			r.AdvanceToken();
		}

		/// <summary>
		/// Writes the base section; derived bodies write theirs after it.
		/// </summary>
		internal virtual void WriteDxfSections( DxfWriter w )
		{
			w.WriteValue( 100, AcClassName );
			w.WriteValue( 90, version_ );
		}

		int version_ = 1;
	}
}
