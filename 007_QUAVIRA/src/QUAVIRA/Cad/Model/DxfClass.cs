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
		/// What may be done with objects of the class when its application is missing.
		/// </summary>
		public ProxyFlags ProxyFlags { get; set; }

		/// <summary>
		/// 498 (0x1F2) for an entity class, 499 for an object class.
		/// </summary>
		public short ItemClassId { get; set; } = 499;

		/// <summary>
		/// True when the class was loaded without its application.
		/// </summary>
		public bool WasAZombie { get; set; }

		/// <summary>
		/// The DWG version that brought the class.
		/// </summary>
		public DwgVersion DwgVersion { get; set; }

		/// <summary>
		/// The maintenance release that brought the class.
		/// </summary>
		public int MaintenanceVersion { get; set; }

		/// <summary>
		/// The first class of the list, class number 500, from which the numbers of the others
		/// count; null for an empty list.
		/// </summary>
		internal static DxfClass GetModelClass( DxfClassCollection classes )
		{
			return classes.Count == 0 ? null : classes[0];
		}

		/// <summary>
		/// The proxy flags written for a version: R14 and older know only the operation bits.
		/// </summary>
		public ProxyFlags GetEffectiveProxyFlags( DxfVersion version )
		{
			return version <= DxfVersion.Dxf14 ? ProxyFlags & ProxyFlags.AllOperationsAllowed : ProxyFlags;
		}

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
		/// The application that defines the classes added without one.
		/// </summary>
		private const string DefaultApplicationName = "ObjectDBX Classes";

		/// <summary>
		/// Adds a class and gives it the next class number (500 on) when it has none.
		/// </summary>
		public DxfClass AddClass( DxfClass dxfClass )
		{
			if ( dxfClass.ClassNumber == 0 )
			{
				short number = 500;
				foreach ( DxfClass existing in this )
				{
					if ( existing.ClassNumber >= number )
					{
						number = (short)( existing.ClassNumber + 1 );
					}
				}
				dxfClass.ClassNumber = number;
			}
			base.Add( dxfClass );
			return dxfClass;
		}

		/// <summary>
		/// Adds a class of the given names, version and proxy flags.
		/// </summary>
		public DxfClass AddClass( string cPlusPlusClassName, string dxfName, string applicationName, DwgVersion dwgVersion, int maintenanceVersion, ProxyFlags proxyFlags )
		{
			return AddClass( new DxfClass
			{
				CPlusPlusClassName = cPlusPlusClassName,
				DxfName = dxfName,
				ApplicationName = applicationName,
				DwgVersion = dwgVersion,
				MaintenanceVersion = maintenanceVersion,
				ProxyFlags = proxyFlags,
			} );
		}

		/// <summary>
		/// Adds a class of the given names, version and proxy flags, defined by the ObjectDBX
		/// classes.
		/// </summary>
		public DxfClass AddClass( string cPlusPlusClassName, string dxfName, DwgVersion dwgVersion, int maintenanceVersion, ProxyFlags proxyFlags )
		{
			return AddClass( cPlusPlusClassName, dxfName, DefaultApplicationName, dwgVersion, maintenanceVersion, proxyFlags );
		}

		/// <summary>
		/// The object readers' name for the five-argument <see cref="AddClass(string, string, DwgVersion, int, ProxyFlags)"/>.
		/// </summary>
		public DxfClass CreateClass( string cPlusPlusClassName, string dxfName, DwgVersion dwgVersion, int maintenanceVersion, ProxyFlags proxyFlags )
		{
			return AddClass( cPlusPlusClassName, dxfName, dwgVersion, maintenanceVersion, proxyFlags );
		}

		/// <summary>
		/// The class with the DXF name, added with the other values when missing.
		/// </summary>
		public DxfClass EnsureClassExists( string dxfName, string cPlusPlusClassName, string applicationName, DwgVersion dwgVersion, int maintenanceVersion, ProxyFlags proxyFlags )
		{
			return GetClassWithDxfName( dxfName ) ?? AddClass( cPlusPlusClassName, dxfName, applicationName, dwgVersion, maintenanceVersion, proxyFlags );
		}

		/// <summary>
		/// The class with the DXF name, added as an ObjectDBX class of the current version when
		/// missing.
		/// </summary>
		public DxfClass EnsureClassExists( string dxfName, string cPlusPlusClassName )
		{
			return EnsureClassExists( dxfName, cPlusPlusClassName, DefaultApplicationName, DwgVersion.Dwg1021, 0, ProxyFlags.None );
		}

		/// <summary>
		/// The class with the C++ class name, or null.
		/// </summary>
		public DxfClass GetClassWithCPlusPlusName( string cPlusPlusClassName )
		{
			return Find( c => c.CPlusPlusClassName == cPlusPlusClassName );
		}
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
		public DxfClass GetClassWithClassNumber( int classNumber )
		{
			return Find( c => c.ClassNumber == classNumber );
		}
	}
}
