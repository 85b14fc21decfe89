using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Entities
{
	public partial class DxfVertex2D
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public DxfVertex2D()
		{
		}

		/// <summary>
		/// Constructor taking the position.
		/// </summary>
		public DxfVertex2D( Point2D position )
		{
			position_ = position;
		}

		/// <summary>
		/// Whether <paramref name="bulge"/> is so small that its segment is drawn straight.
		/// </summary>
		public static bool IsBulgeApproximatelyZero( double bulge )
		{
			return System.Math.Abs( bulge ) < 1e-10;
		}

		/// <summary>
		/// The center of the arc from <paramref name="start"/> to <paramref name="end"/> with
		/// <paramref name="bulge"/> (the tangent of a quarter of the included angle; positive is
		/// counter-clockwise).
		/// </summary>
		public static Point2D GetArcCenterFromEndPointsAndBulge( Point2D start, Point2D end, double bulge )
		{
			Vector2D chord = end - start;
			// The center lies on the chord's perpendicular bisector, at (1 - b^2) / (4 b) chord
			// lengths from its middle, to the left for a positive bulge.
			double offset = ( 1 - bulge * bulge ) / ( 4 * bulge );
			Vector2D left = new Vector2D( -chord.Y, chord.X );
			return start + 0.5 * chord + offset * left;
		}
	}
}
