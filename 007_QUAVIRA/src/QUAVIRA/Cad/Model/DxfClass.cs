using System.Collections.Generic;

namespace QUAVIRA.Cad.Model
{
	/// <summary>
	/// A class of the drawing's CLASSES section: an object or entity type that is not built into
	/// every version, with the application that defines it.
	/// </summary>
	public class DxfClass : IGraphCloneable
	{
		/// <summary>
		/// The name of the type in DXF, such as "IMAGE".
		/// </summary>
		public string DxfName { get; set; }

		/// <summary>
		/// The C++ class name, such as "AcDbRasterImage".
		/// </summary>
		public string CPlusPlusClassName { get; set; }

		/// <summary>
		/// The name of the application that defines the class.
		/// </summary>
		public string ApplicationName { get; set; }

		/// <summary>
		/// The number of the class, from 500 on in the order of the class list.
		/// </summary>
		public short ClassNumber { get; set; }

		/// <summary>
		/// The proxy capability flags.
		/// </summary>
		public int ProxyFlags { get; set; }

		/// <summary>
		/// True for an entity class, false for an object class.
		/// </summary>
		public bool IsEntity { get; set; }

		/// <summary>
		/// True when the class was loaded without its application (a proxy).
		/// </summary>
		public bool WasAProxy { get; set; }

		/// <summary>
		/// Copies the class.
		/// </summary>
		public IGraphCloneable Clone( CloneContext cloneContext )
		{
			DxfClass clone = (DxfClass)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = (DxfClass)MemberwiseClone();
				cloneContext.RegisterClone( this, clone );
			}
			return clone;
		}

		public override string ToString()
		{
			return DxfName + " (" + CPlusPlusClassName + ")";
		}
	}

	/// <summary>
	/// The class list of a drawing.
	/// </summary>
	public class DxfClassCollection : List<DxfClass>
	{
		/// <summary>
		/// The class with the DXF name, ignoring case, or null.
		/// </summary>
		public DxfClass GetClassWithDxfName( string dxfName )
		{
			return Find( c => string.Equals( c.DxfName, dxfName, System.StringComparison.OrdinalIgnoreCase ) );
		}

		/// <summary>
		/// The class with the class number, or null.
		/// </summary>
		public DxfClass GetClassWithClassNumber( short classNumber )
		{
			return Find( c => c.ClassNumber == classNumber );
		}
	}
}
