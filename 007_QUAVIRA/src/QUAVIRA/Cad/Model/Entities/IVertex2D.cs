using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// A 2D polyline vertex: its position, the widths and the bulge of the segment that starts at it.
	/// </summary>
	public interface IVertex2D
	{
		/// <summary>
		/// Position in the polyline's coordinate system.
		/// </summary>
		Point2D Position { get; }

		/// <summary>
		/// Width at the start of the segment that starts at this vertex.
		/// </summary>
		double StartWidth { get; }

		/// <summary>
		/// Width at the end of the segment that starts at this vertex.
		/// </summary>
		double EndWidth { get; }

		/// <summary>
		/// Bulge of the segment that starts at this vertex: the tangent of a quarter of its
		/// included angle, 0 for a straight segment, positive for a counter-clockwise arc.
		/// </summary>
		double Bulge { get; }
	}
}
