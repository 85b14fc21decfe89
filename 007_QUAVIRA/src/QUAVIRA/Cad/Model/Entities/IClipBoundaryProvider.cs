using System.Collections.Generic;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// An entity whose outline can clip other drawings.
	/// </summary>
	public interface IClipBoundaryProvider
	{
		/// <summary>
		/// The boundary in world XY coordinates, or null when there is none.
		/// </summary>
		IList<Polygon2D> GetClipBoundary( GraphicsConfig graphicsConfig );
	}
}
