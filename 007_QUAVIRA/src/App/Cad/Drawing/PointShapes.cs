/*
 * Builds small outline shapes, centred on the origin, that draw a point in a given display mode.
 * CreatePointShape matches the mode against exact flag combinations: a base mark (plus, X,
 * vertical line, centre point or nothing) with an optional circle, square or both. It composes
 * each shape from the helper methods and the built-in square and circle builders, then calls
 * Fixate. Point and every unmatched value return one shared zero-length segment, and None returns
 * NullShape2D.Instance.
 */
#region --- Using directives ---

using System;

using QUAVIRA.Cad.Model;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

#endregion

namespace QUAVIRA.Cad.Drawing;
using Math = System.Math;

/// <summary>
/// Provides access to canonical point representations.
/// </summary>
/// <remarks>
/// <para>The coordinates of these <see cref="IShape2D" /> implementations
/// are not in world space. They only have meaning once transformed to world
/// space.</para>
/// </remarks>
internal static class PointShapes
{
	/// <summary>Gets a canonical <see cref="IShape2D" /> representation for the specified display mode.</summary>
	/// <param name="mode">Display mode.</param>
	/// <param name="size">Point size.</param>
	public static IShape2D CreatePointShape( PointDisplayMode mode, double size )
	{
		// Circles, squares and the vertical line use half the size, while the plus and X arms use
		// the full size; for size 10 the circle radius is 5 but the plus spans -10 to 10.
		double halfSize = 0.5 * size;
		switch( mode )
		{
			case PointDisplayMode.Point:
				return pointShape;
			case PointDisplayMode.None:
				return NullShape2D.Instance;
			case PointDisplayMode.PlusSign:
			{
				GeneralShape2D shape = new GeneralShape2D( 4, 4 );
				AddPlusSign( shape, size );
				shape.Fixate();
				return shape;
			}
			case PointDisplayMode.XSign:
			{
				GeneralShape2D shape = new GeneralShape2D( 4, 4 );
				AddXSign( shape, size );
				shape.Fixate();
				return shape;
			}
			case PointDisplayMode.VerticalLine:
			{
				GeneralShape2D shape = new GeneralShape2D( 4, 4 );
				AddVerticalLine( shape, halfSize );
				shape.Fixate();
				return shape;
			}
			case PointDisplayMode.Circle:
			{
				GeneralShape2D shape = new GeneralShape2D( 7, 15 );
				// Circle alone also marks the centre with a point, which the None | Circle case
				// below leaves out.
				shape.AddPoint( Point2D.Zero );
				shape.AddCircleApproximation( Point2D.Zero, halfSize );
				shape.Fixate();
				return shape;
			}
			// None takes part here as a flag of its own, so None | Circle is a separate label from
			// Circle and gives the ring without the centre point.
			case PointDisplayMode.None | PointDisplayMode.Circle:
			{
				GeneralShape2D shape = new GeneralShape2D( 5, 13 );
				shape.AddCircleApproximation( Point2D.Zero, halfSize );
				shape.Fixate();
				return shape;
			}
			case PointDisplayMode.PlusSign | PointDisplayMode.Circle:
			{
				GeneralShape2D shape = new GeneralShape2D( 9, 17 );
				AddPlusSign( shape, size );
				shape.AddCircleApproximation( Point2D.Zero, halfSize );
				shape.Fixate();
				return shape;
			}
			case PointDisplayMode.XSign | PointDisplayMode.Circle:
			{
				GeneralShape2D shape = new GeneralShape2D( 9, 17 );
				AddXSign( shape, size );
				shape.AddCircleApproximation( Point2D.Zero, halfSize );
				shape.Fixate();
				return shape;
			}
			case PointDisplayMode.VerticalLine | PointDisplayMode.Circle:
			{
				GeneralShape2D shape = new GeneralShape2D( 7, 15 );
				AddVerticalLine( shape, halfSize );
				shape.AddCircleApproximation( Point2D.Zero, halfSize );
				shape.Fixate();
				return shape;
			}
			case PointDisplayMode.Square:
			{
				GeneralShape2D shape = new GeneralShape2D( 6, 6 );
				shape.AddPoint( Point2D.Zero );
				shape.AddSquare( Point2D.Zero, halfSize );
				shape.Fixate();
				return shape;
			}
			case PointDisplayMode.None | PointDisplayMode.Square:
			{
				GeneralShape2D shape = new GeneralShape2D( 4, 4 );
				shape.AddSquare( Point2D.Zero, halfSize );
				shape.Fixate();
				return shape;
			}
			case PointDisplayMode.PlusSign | PointDisplayMode.Square:
			{
				GeneralShape2D shape = new GeneralShape2D( 8, 8 );
				AddPlusSign( shape, size );
				shape.AddSquare( Point2D.Zero, halfSize );
				shape.Fixate();
				return shape;
			}
			case PointDisplayMode.XSign | PointDisplayMode.Square:
			{
				GeneralShape2D shape = new GeneralShape2D( 8, 8 );
				AddXSign( shape, size );
				shape.AddSquare( Point2D.Zero, halfSize );
				shape.Fixate();
				return shape;
			}
			case PointDisplayMode.VerticalLine | PointDisplayMode.Square:
			{
				GeneralShape2D shape = new GeneralShape2D( 7, 6 );
				AddVerticalLine( shape, halfSize );
				shape.AddSquare( Point2D.Zero, halfSize );
				shape.Fixate();
				return shape;
			}
			case PointDisplayMode.Circle | PointDisplayMode.Square:
			{
				GeneralShape2D shape = new GeneralShape2D( 11, 19 );
				shape.AddPoint( Point2D.Zero );
				AddSquareAndCircle( shape, halfSize );
				shape.Fixate();
				return shape;
			}
			case PointDisplayMode.None | PointDisplayMode.Circle | PointDisplayMode.Square:
			{
				GeneralShape2D shape = new GeneralShape2D( 9, 17 );
				AddSquareAndCircle( shape, halfSize );
				shape.Fixate();
				return shape;
			}
			case PointDisplayMode.PlusSign | PointDisplayMode.Circle | PointDisplayMode.Square:
			{
				GeneralShape2D shape = new GeneralShape2D( 13, 21 );
				AddPlusSign( shape, size );
				AddSquareAndCircle( shape, halfSize );
				shape.Fixate();
				return shape;
			}
			case PointDisplayMode.XSign | PointDisplayMode.Circle | PointDisplayMode.Square:
			{
				GeneralShape2D shape = new GeneralShape2D( 13, 21 );
				AddXSign( shape, size );
				AddSquareAndCircle( shape, halfSize );
				shape.Fixate();
				return shape;
			}
			case PointDisplayMode.VerticalLine | PointDisplayMode.Circle | PointDisplayMode.Square:
			{
				GeneralShape2D shape = new GeneralShape2D( 11, 19 );
				AddVerticalLine( shape, halfSize );
				AddSquareAndCircle( shape, halfSize );
				shape.Fixate();
				return shape;
			}
			// Any combination not listed above, such as PlusSign | XSign, falls back to the shared
			// point shape.
			default:
				return pointShape;
		}
	}

	/// <summary>
	/// Draws one stroke straight up from the origin; it is called with halfSize, so size 10 gives
	/// the segment (0,0)-(0,5).
	/// </summary>
	private static void AddVerticalLine( GeneralShape2D shape, double length )
	{
		shape.MoveTo( 0.0, 0.0 );
		shape.LineTo( 0.0, length );
	}

	/// <summary>
	/// Adds the square and the circle with the same half size, so the circle is inscribed in the
	/// square.
	/// </summary>
	private static void AddSquareAndCircle( GeneralShape2D shape, double halfSize )
	{
		shape.AddSquare( Point2D.Zero, halfSize );
		shape.AddCircleApproximation( Point2D.Zero, halfSize );
	}

	/// <summary>
	/// Two separate strokes, each crossing the origin, so the sign spans twice the size in each
	/// axis.
	/// </summary>
	private static void AddPlusSign( GeneralShape2D shape, double size )
	{
		shape.MoveTo( 0.0 - size, 0.0 );
		shape.LineTo( size, 0.0 );
		shape.MoveTo( 0.0, 0.0 - size );
		shape.LineTo( 0.0, size );
	}

	private static void AddXSign( GeneralShape2D shape, double size )
	{
		// Scaling by 0.5·√2 puts each diagonal end at distance size from the origin, so the X arms
		// match the plus arms; size 10 gives offset ≈ 7.07.
		double offset = 0.5 * Math.Sqrt( 2.0 ) * size;
		shape.MoveTo( 0.0 - offset, 0.0 - offset );
		shape.LineTo( offset, offset );
		shape.MoveTo( offset, 0.0 - offset );
		shape.LineTo( 0.0 - offset, offset );
	}

	/// <summary>
	/// A zero-length segment at the origin, created once and returned by every Point request and by
	/// the default case.
	/// </summary>
	private static readonly IShape2D pointShape = new Segment2D( 0.0, 0.0, 0.0, 0.0 );
}
