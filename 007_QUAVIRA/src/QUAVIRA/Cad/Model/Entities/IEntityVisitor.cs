/*
 * Declares one Visit overload per entity type, so a visitor handles each type in its own method
 * without casting. Each entity's Accept override passes this, and C# picks the overload from the
 * static type of this at compile time; DxfWipeout.Accept and DxfXLine.Accept show the pattern.
 * Adding an entity type means adding an overload here, and every implementer must then implement
 * it.
 */
using QUAVIRA.Cad.Model.InventorDrawing;

namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Visits the entities (visitor pattern): <see cref="DxfEntity.Accept"/> calls the overload
	/// for the entity's own type.
	/// </summary>
	public interface IEntityVisitor
	{
		void Visit( Dxf3DFace entity );
		void Visit( Dxf3DSolid entity );
		void Visit( DxfArc entity );
		void Visit( DxfAttribute entity );
		void Visit( DxfAttributeDefinition entity );
		void Visit( DxfBody entity );
		void Visit( DxfCircle entity );
		/// <summary>
		/// Each dimension kind has its own overload, so a visitor that treats all dimensions alike
		/// must forward each of these itself.
		/// </summary>
		void Visit( DxfDimension.Aligned entity );
		void Visit( DxfDimension.Angular3Point entity );
		void Visit( DxfDimension.Angular4Point entity );
		void Visit( DxfDimension.Arc entity );
		void Visit( DxfDimension.Diametric entity );
		void Visit( DxfDimension.Linear entity );
		void Visit( DxfDimension.Ordinate entity );
		void Visit( DxfDimension.Radial entity );
		void Visit( DxfEllipse entity );
		void Visit( DxfHatch entity );
		void Visit( DxfHelix entity );
		void Visit( DxfIDBlockReference entity );
		void Visit( DxfImage entity );
		void Visit( DxfInsert entity );
		void Visit( DxfLeader entity );
		void Visit( DxfLight entity );
		void Visit( DxfLine entity );
		void Visit( DxfLwPolyline entity );
		void Visit( DxfMLeader entity );
		void Visit( DxfMLine entity );
		void Visit( DxfMText entity );
		void Visit( DxfMesh entity );
		void Visit( DxfMeshFace entity );
		void Visit( DxfOle entity );
		void Visit( DxfPoint entity );
		void Visit( DxfPolyfaceMesh entity );
		void Visit( DxfPolygonMesh entity );
		void Visit( DxfPolygonSplineMesh entity );
		void Visit( DxfPolyline2D entity );
		void Visit( DxfPolyline2DSpline entity );
		void Visit( DxfPolyline3D entity );
		void Visit( DxfPolyline3DSpline entity );
		void Visit( DxfProxyEntity entity );
		void Visit( DxfRay entity );
		void Visit( DxfRegion entity );
		void Visit( DxfSection entity );
		void Visit( DxfSequenceEnd entity );
		void Visit( DxfShape entity );
		void Visit( DxfSolid entity );
		void Visit( DxfSpline entity );
		/// <summary>
		/// The base surface and each nested surface kind are separate overloads; the nested kinds
		/// do not fall back to this one.
		/// </summary>
		void Visit( DxfSurface entity );
		void Visit( DxfSurface.Extruded entity );
		void Visit( DxfSurface.Lofted entity );
		void Visit( DxfSurface.Plane entity );
		void Visit( DxfSurface.Revolved entity );
		void Visit( DxfSurface.Swept entity );
		void Visit( DxfTable entity );
		void Visit( DxfText entity );
		void Visit( DxfTolerance entity );
		void Visit( DxfUnderlayReference.Dgn entity );
		void Visit( DxfUnderlayReference.Dwf entity );
		void Visit( DxfUnderlayReference.Pdf entity );
		void Visit( DxfVertex2D entity );
		void Visit( DxfVertex3D entity );
		void Visit( DxfViewport entity );
		/// <summary>
		/// DxfWipeout derives from DxfRasterImage, and its own Accept override is what routes it
		/// here rather than to an image overload.
		/// </summary>
		void Visit( DxfWipeout entity );
		void Visit( DxfXLine entity );
	}
}
