using QUAVIRA.Actions;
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
		/// Constructor taking the position's coordinates.
		/// </summary>
		public DxfVertex2D( double x, double y )
			: this( new Point2D( x, y ) )
		{
		}

		/// <summary>
		/// Carries the vertex with <paramref name="matrix"/>, which maps its polyline's old
		/// coordinate system to the new one: the position moves, the widths scale along X, and
		/// the bulge turns sign when the matrix mirrors.
		/// </summary>
		public override void TransformMe( TransformConfig config, Matrix4D matrix, CommandGroup undoGroup )
		{
			Point2D oldPosition = position_;
			double oldStartWidth = startWidth_, oldEndWidth = endWidth_, oldBulge = bulge_;
			double scale = matrix.Transform( Vector3D.XAxis ).GetLength();
			position_ = matrix.TransformTo2D( position_ );
			startWidth_ *= scale;
			endWidth_ *= scale;
			if ( matrix.M00 * matrix.M11 - matrix.M01 * matrix.M10 < 0 )
				bulge_ = -bulge_;
			if ( undoGroup != null )
			{
				Point2D newPosition = position_;
				double newStartWidth = startWidth_, newEndWidth = endWidth_, newBulge = bulge_;
				undoGroup.UndoStack.Push( new Command( this,
					() => { position_ = newPosition; startWidth_ = newStartWidth; endWidth_ = newEndWidth; bulge_ = newBulge; },
					() => { position_ = oldPosition; startWidth_ = oldStartWidth; endWidth_ = oldEndWidth; bulge_ = oldBulge; } ) );
			}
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
