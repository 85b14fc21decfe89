using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Drawing;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Drawing
{
	/// <summary>
	/// Receives what entities draw in a wireframe context, in output coordinates, as geometries:
	/// the parts created between BeginGeometry and EndGeometry share their colour and fill.
	/// </summary>
	public interface IWireframeGraphicsFactory2
	{
		/// <summary>
		/// Begins a geometry of <paramref name="entity"/>. Filled geometries fill their closed
		/// polylines as one area; a shell contribution is drawn as lines.
		/// </summary>
		void BeginGeometry( DxfEntity entity, DrawContext.Wireframe drawContext, ArgbColor color, bool forText, bool fill, bool isShellContribution );

		/// <summary>
		/// Ends the geometry begun last.
		/// </summary>
		void EndGeometry();

		/// <summary>
		/// A polyline of the current geometry.
		/// </summary>
		void CreatePolyline( DxfEntity entity, Polyline4D polyline );

		/// <summary>
		/// A shape of the current geometry.
		/// </summary>
		void CreateShape( DxfEntity entity, IShape4D shape );
	}
}
