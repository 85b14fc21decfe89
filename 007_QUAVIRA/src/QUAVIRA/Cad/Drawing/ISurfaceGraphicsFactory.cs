using System.Collections.Generic;
using QUAVIRA.Drawing;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Drawing
{
	/// <summary>
	/// Receives what entities draw in a surface context, in output coordinates.
	/// </summary>
	public interface ISurfaceGraphicsFactory
	{
		/// <summary>
		/// Sets the colour of what follows.
		/// </summary>
		void SetColor( ArgbColor color );

		/// <summary>
		/// A point.
		/// </summary>
		void CreatePoint( Vector4D point );

		/// <summary>
		/// A line segment.
		/// </summary>
		void CreateSegment( Vector4D start, Vector4D end );

		/// <summary>
		/// A polyline.
		/// </summary>
		void CreatePolyline( IList<Vector4D> points, bool closed );

		/// <summary>
		/// A triangle; <paramref name="edgeVisibility"/> (or null for all visible) tells which
		/// edges are drawn.
		/// </summary>
		void CreateTriangle( Vector4D p0, Vector4D p1, Vector4D p2, bool[] edgeVisibility );

		/// <summary>
		/// A quad of four points; <paramref name="edgeVisibility"/> (or null for all visible)
		/// tells which edges are drawn.
		/// </summary>
		void CreateQuad( IList<Vector4D> points, bool[] edgeVisibility );

		/// <summary>
		/// The quads between <paramref name="bottom"/> and <paramref name="top"/> from index
		/// <paramref name="start"/> to <paramref name="end"/>, with a normal at each point.
		/// </summary>
		void CreateQuadStrip( IList<Vector4D> bottom, IList<Vector4D> top, IList<Vector3D> normals, int start, int end );

		/// <summary>
		/// The quads between <paramref name="bottom"/> and <paramref name="top"/>, all with
		/// <paramref name="normal"/>.
		/// </summary>
		void CreateQuadStrip( IList<Vector4D> bottom, IList<Vector4D> top, Vector3D normal, bool closed );
	}
}
