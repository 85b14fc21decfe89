/*
 * Every overload of IEntityVisitor gets an empty virtual body here, so a derived visitor overrides
 * only the ones it needs and the rest do nothing. Dispatch runs through each entity's Accept,
 * which calls visitor.Visit(this). The overload is picked at compile time by the entity's own
 * class, so a derived entity reaches its own overload and not its base class's.
 */
using QUAVIRA.Cad.Model.InventorDrawing;

namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// An entity visitor that does nothing for any entity; a visitor that handles a few entity
	/// types derives from it and overrides their overloads.
	/// </summary>
	public class BasicEntityVisitor : IEntityVisitor
	{
		public virtual void Visit( Dxf3DFace entity )
		{
		}

		/// <summary>
		/// Dxf3DSolid derives from DxfModelerGeometry, which has no overload here, so solids arrive
		/// only through this one.
		/// </summary>
		public virtual void Visit( Dxf3DSolid entity )
		{
		}

		/// <summary>
		/// Arcs come here and not to the DxfCircle overload, though DxfArc derives from DxfCircle,
		/// because DxfArc.Accept passes itself as a DxfArc. A visitor that handles both circles and
		/// arcs must override both overloads.
		/// </summary>
		public virtual void Visit( DxfArc entity )
		{
		}

		/// <summary>
		/// Attributes come here and not to the DxfText overload, because DxfAttribute.Accept passes
		/// its own type even though it derives from DxfText through DxfAttributeBase.
		/// </summary>
		public virtual void Visit( DxfAttribute entity )
		{
		}

		public virtual void Visit( DxfAttributeDefinition entity )
		{
		}

		public virtual void Visit( DxfBody entity )
		{
		}

		public virtual void Visit( DxfCircle entity )
		{
		}

		/// <summary>
		/// No overload takes DxfDimension itself, so each kind of dimension nested in it must be
		/// overridden on its own.
		/// </summary>
		public virtual void Visit( DxfDimension.Aligned entity )
		{
		}

		public virtual void Visit( DxfDimension.Angular3Point entity )
		{
		}

		public virtual void Visit( DxfDimension.Angular4Point entity )
		{
		}

		public virtual void Visit( DxfDimension.Arc entity )
		{
		}

		public virtual void Visit( DxfDimension.Diametric entity )
		{
		}

		public virtual void Visit( DxfDimension.Linear entity )
		{
		}

		public virtual void Visit( DxfDimension.Ordinate entity )
		{
		}

		public virtual void Visit( DxfDimension.Radial entity )
		{
		}

		public virtual void Visit( DxfEllipse entity )
		{
		}

		public virtual void Visit( DxfHatch entity )
		{
		}

		public virtual void Visit( DxfHelix entity )
		{
		}

		public virtual void Visit( DxfIDBlockReference entity )
		{
		}

		public virtual void Visit( DxfImage entity )
		{
		}

		public virtual void Visit( DxfInsert entity )
		{
		}

		public virtual void Visit( DxfLeader entity )
		{
		}

		public virtual void Visit( DxfLight entity )
		{
		}

		public virtual void Visit( DxfLine entity )
		{
		}

		public virtual void Visit( DxfLwPolyline entity )
		{
		}

		public virtual void Visit( DxfMLeader entity )
		{
		}

		public virtual void Visit( DxfMLine entity )
		{
		}

		public virtual void Visit( DxfMText entity )
		{
		}

		public virtual void Visit( DxfMesh entity )
		{
		}

		public virtual void Visit( DxfMeshFace entity )
		{
		}

		public virtual void Visit( DxfOle entity )
		{
		}

		public virtual void Visit( DxfPoint entity )
		{
		}

		public virtual void Visit( DxfPolyfaceMesh entity )
		{
		}

		public virtual void Visit( DxfPolygonMesh entity )
		{
		}

		public virtual void Visit( DxfPolygonSplineMesh entity )
		{
		}

		public virtual void Visit( DxfPolyline2D entity )
		{
		}

		public virtual void Visit( DxfPolyline2DSpline entity )
		{
		}

		public virtual void Visit( DxfPolyline3D entity )
		{
		}

		public virtual void Visit( DxfPolyline3DSpline entity )
		{
		}

		public virtual void Visit( DxfProxyEntity entity )
		{
		}

		public virtual void Visit( DxfRay entity )
		{
		}

		public virtual void Visit( DxfRegion entity )
		{
		}

		public virtual void Visit( DxfSection entity )
		{
		}

		public virtual void Visit( DxfSequenceEnd entity )
		{
		}

		public virtual void Visit( DxfShape entity )
		{
		}

		public virtual void Visit( DxfSolid entity )
		{
		}

		public virtual void Visit( DxfSpline entity )
		{
		}

		public virtual void Visit( DxfSurface entity )
		{
		}

		public virtual void Visit( DxfSurface.Extruded entity )
		{
		}

		public virtual void Visit( DxfSurface.Lofted entity )
		{
		}

		public virtual void Visit( DxfSurface.Plane entity )
		{
		}

		public virtual void Visit( DxfSurface.Revolved entity )
		{
		}

		public virtual void Visit( DxfSurface.Swept entity )
		{
		}

		public virtual void Visit( DxfTable entity )
		{
		}

		public virtual void Visit( DxfText entity )
		{
		}

		public virtual void Visit( DxfTolerance entity )
		{
		}

		/// <summary>
		/// Underlays, like dimensions, have one overload per nested kind and none for
		/// DxfUnderlayReference itself.
		/// </summary>
		public virtual void Visit( DxfUnderlayReference.Dgn entity )
		{
		}

		public virtual void Visit( DxfUnderlayReference.Dwf entity )
		{
		}

		public virtual void Visit( DxfUnderlayReference.Pdf entity )
		{
		}

		public virtual void Visit( DxfVertex2D entity )
		{
		}

		public virtual void Visit( DxfVertex3D entity )
		{
		}

		public virtual void Visit( DxfViewport entity )
		{
		}

		public virtual void Visit( DxfWipeout entity )
		{
		}

		/// <summary>
		/// When IEntityVisitor gains an overload, an empty one must be added here as well, since
		/// this class implements the interface and is not abstract.
		/// </summary>
		public virtual void Visit( DxfXLine entity )
		{
		}
	}
}
