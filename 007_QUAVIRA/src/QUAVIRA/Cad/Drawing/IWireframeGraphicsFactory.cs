using System.Collections.Generic;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Drawing;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Drawing
{
	/// <summary>
	/// Receives what entities draw in a wireframe context, in output coordinates, each part with
	/// its entity and colour.
	/// </summary>
	public interface IWireframeGraphicsFactory
	{
		/// <summary>
		/// A path of polylines, each drawn (or filled) on its own.
		/// </summary>
		void CreatePath( DxfEntity entity, DrawContext.Wireframe drawContext, ArgbColor color, bool forText, IList<Polyline4D> polylines, bool fill );

		/// <summary>
		/// A path of polylines drawn (or filled) as one, so that inner contours make holes.
		/// </summary>
		void CreatePathAsOne( DxfEntity entity, DrawContext.Wireframe drawContext, ArgbColor color, bool forText, IList<Polyline4D> polylines, bool fill );

		/// <summary>
		/// A shape of lines and curves.
		/// </summary>
		void CreateShape( DxfEntity entity, DrawContext.Wireframe drawContext, ArgbColor color, bool forText, IShape4D shape );

		/// <summary>
		/// A line.
		/// </summary>
		void CreateLine( DxfEntity entity, DrawContext.Wireframe drawContext, ArgbColor color, bool forText, Vector4D start, Vector4D end );
	}
}
