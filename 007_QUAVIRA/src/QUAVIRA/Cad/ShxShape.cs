using System;
using System.Collections.Generic;
using System.Text;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad
{
	/// <summary>
	/// One shape of an <see cref="ShxFile"/>: a character or symbol, drawn by its definition bytes.
	/// </summary>
	/// <remarks>
	/// A definition byte whose high nibble is not zero draws a vector: the high nibble is its
	/// length, the low nibble one of 16 directions counterclockwise from +X. Other bytes are codes:
	/// 0 end, 1 pen down, 2 pen up, 3 and 4 divide and multiply the scale by the next byte, 5 and 6
	/// push and pop the position, 7 draw another shape, 8 and 9 one or more (dx, dy) moves, 10 an
	/// arc of whole octants, 11 an arc of fractional octants, 12 and 13 one or more bulge arcs, and
	/// 14 makes the next command count for vertical text only.
	/// </remarks>
	public class ShxShape
	{
		/// <summary>
		/// The line segments each octant (45°) of an arc is drawn with.
		/// </summary>
		private const int SegmentsPerOctant = 4;

		private static readonly double[,] directions_ =
		{
			{ 1, 0 }, { 1, 0.5 }, { 1, 1 }, { 0.5, 1 }, { 0, 1 }, { -0.5, 1 }, { -1, 1 }, { -1, 0.5 },
			{ -1, 0 }, { -1, -0.5 }, { -1, -1 }, { -0.5, -1 }, { 0, -1 }, { 0.5, -1 }, { 1, -1 }, { 1, -0.5 }
		};

		private readonly ShxFile file_;
		private readonly ushort shapeIndex_;
		private readonly string description_;
		private readonly byte[] data_;
		private char unicodeCharIndex_;

		public ShxShape( ShxFile file, ushort shapeIndex, char unicodeCharIndex, string description, byte[] data )
		{
			file_ = file;
			shapeIndex_ = shapeIndex;
			unicodeCharIndex_ = unicodeCharIndex;
			description_ = description;
			data_ = data;
		}

		/// <summary>
		/// The character that shape number <paramref name="code"/> stands for in
		/// <paramref name="encoding"/>: one byte below 256, else two (lead byte first).
		/// </summary>
		public static char GetChar( Encoding encoding, ushort code )
		{
			byte[] bytes = code < 256 ? new[] { (byte)code } : new[] { (byte)( code >> 8 ), (byte)code };
			char[] chars = encoding.GetChars( bytes );
			return chars.Length > 0 ? chars[0] : '\0';
		}

		public ShxFile File
		{
			get { return file_; }
		}

		public ushort ShapeIndex
		{
			get { return shapeIndex_; }
		}

		/// <summary>
		/// The character the shape stands for, or '\0'.
		/// </summary>
		public char UnicodeCharIndex
		{
			get { return unicodeCharIndex_; }
			set { unicodeCharIndex_ = value; }
		}

		/// <summary>
		/// The name of the shape.
		/// </summary>
		public string Description
		{
			get { return description_; }
		}

		public byte[] Data
		{
			get { return data_; }
		}

		/// <summary>
		/// Draws the shape from the origin, in shape units with Y up.
		/// </summary>
		/// <param name="vertical">Whether the commands for vertical text count.</param>
		/// <param name="advance">Where the pen ends: where the next character starts.</param>
		/// <param name="expanding">The shapes that this one is drawn inside of, or null; a shape
		/// that draws itself again is not followed.</param>
		public IShape2D GetGlyphShape( bool vertical, out Point2D advance, ICollection<ShxShape> expanding )
		{
			GeneralShape2D shape = new GeneralShape2D();
			Pen pen = new Pen( shape );
			Draw( pen, vertical, expanding ?? new List<ShxShape>() );
			advance = new Point2D( pen.X, pen.Y );
			return shape;
		}

		private void Draw( Pen pen, bool vertical, ICollection<ShxShape> expanding )
		{
			expanding.Add( this );
			int i = 0;
			while ( i < data_.Length && Execute( pen, ref i, vertical, expanding, true ) )
			{
			}
			expanding.Remove( this );
		}

		private sbyte Signed( int index )
		{
			return index < data_.Length ? unchecked( (sbyte)data_[index] ) : (sbyte)0;
		}

		private byte Unsigned( int index )
		{
			return index < data_.Length ? data_[index] : (byte)0;
		}

		/// <summary>
		/// Carries out the command at <paramref name="i"/> (or only steps over it) and moves
		/// <paramref name="i"/> past it; false at the end of the shape.
		/// </summary>
		private bool Execute( Pen pen, ref int i, bool vertical, ICollection<ShxShape> expanding, bool apply )
		{
			byte command = data_[i++];
			if ( ( command >> 4 ) != 0 )
			{
				if ( apply )
				{
					int direction = command & 0x0f;
					double length = ( command >> 4 ) * pen.Scale;
					pen.MoveBy( directions_[direction, 0] * length, directions_[direction, 1] * length );
				}
				return true;
			}
			switch ( command )
			{
				case 0:
					return false;
				case 1:
					if ( apply )
						pen.Down = true;
					break;
				case 2:
					if ( apply )
						pen.Down = false;
					break;
				case 3:
					if ( apply && Unsigned( i ) != 0 )
						pen.Scale /= Unsigned( i );
					i++;
					break;
				case 4:
					if ( apply )
						pen.Scale *= Unsigned( i );
					i++;
					break;
				case 5:
					if ( apply )
						pen.Push();
					break;
				case 6:
					if ( apply )
						pen.Pop();
					break;
				case 7:
					{
						ushort index;
						if ( file_ != null && file_.IsUnicode )
						{
							index = (ushort)( ( Unsigned( i ) << 8 ) | Unsigned( i + 1 ) );
							i += 2;
						}
						else
						{
							index = Unsigned( i );
							i++;
						}
						ShxShape subshape = file_ != null ? file_.GetShapeByIndex( index ) : null;
						if ( apply && subshape != null && !expanding.Contains( subshape ) )
							subshape.Draw( pen, vertical, expanding );
						break;
					}
				case 8:
					if ( apply )
						pen.MoveBy( Signed( i ) * pen.Scale, Signed( i + 1 ) * pen.Scale );
					i += 2;
					break;
				case 9:
					while ( i + 1 < data_.Length && ( data_[i] != 0 || data_[i + 1] != 0 ) )
					{
						if ( apply )
							pen.MoveBy( Signed( i ) * pen.Scale, Signed( i + 1 ) * pen.Scale );
						i += 2;
					}
					i += 2;
					break;
				case 10:
					if ( apply )
						OctantArc( pen, Unsigned( i ) * pen.Scale, Signed( i + 1 ), 0, 0 );
					i += 2;
					break;
				case 11:
					if ( apply )
					{
						double radius = ( ( Unsigned( i + 2 ) << 8 ) | Unsigned( i + 3 ) ) * pen.Scale;
						OctantArc( pen, radius, Signed( i + 4 ), Unsigned( i ), Unsigned( i + 1 ) );
					}
					i += 5;
					break;
				case 12:
					if ( apply )
						BulgeArc( pen, Signed( i ) * pen.Scale, Signed( i + 1 ) * pen.Scale, Signed( i + 2 ) );
					i += 3;
					break;
				case 13:
					while ( i + 1 < data_.Length && ( data_[i] != 0 || data_[i + 1] != 0 ) )
					{
						if ( apply )
							BulgeArc( pen, Signed( i ) * pen.Scale, Signed( i + 1 ) * pen.Scale, Signed( i + 2 ) );
						i += 3;
					}
					i += 2;
					break;
				case 14:
					// The next command counts for vertical text only.
					if ( i < data_.Length )
						Execute( pen, ref i, vertical, expanding, apply && vertical );
					break;
			}
			return true;
		}

		/// <summary>
		/// An arc of radius <paramref name="radius"/> about a centre that the current position is
		/// on: the low nibble of <paramref name="octants"/> is the number of octants (0 for all
		/// eight), the high three bits the octant it starts at, its sign the direction (negative
		/// clockwise). The offsets, in 1/256 of an octant, shorten it at its start and end.
		/// </summary>
		private static void OctantArc( Pen pen, double radius, sbyte octants, int startOffset, int endOffset )
		{
			bool clockwise = octants < 0;
			int code = clockwise ? -octants : octants;
			int startOctant = ( code >> 4 ) & 0x07;
			int count = code & 0x0f;
			if ( count == 0 )
				count = 8;
			double octant = System.Math.PI / 4;
			double sign = clockwise ? -1 : 1;
			double startAngle = startOctant * octant + sign * startOffset / 256.0 * octant;
			double sweep = sign * count * octant;
			if ( endOffset != 0 )
				sweep -= sign * ( octant - endOffset / 256.0 * octant );
			sweep -= sign * startOffset / 256.0 * octant;
			double centerX = pen.X - radius * System.Math.Cos( startAngle );
			double centerY = pen.Y - radius * System.Math.Sin( startAngle );
			int segments = System.Math.Max( 1, (int)System.Math.Ceiling( System.Math.Abs( sweep ) / octant * SegmentsPerOctant ) );
			for ( int k = 1; k <= segments; k++ )
			{
				double angle = startAngle + sweep * k / segments;
				pen.MoveTo( centerX + radius * System.Math.Cos( angle ), centerY + radius * System.Math.Sin( angle ) );
			}
		}

		/// <summary>
		/// An arc to the point (dx, dy) from here, bulging by <paramref name="bulge"/>: 127 is a half
		/// circle to the left, -127 to the right, 0 a straight line.
		/// </summary>
		private static void BulgeArc( Pen pen, double dx, double dy, sbyte bulge )
		{
			double chord = System.Math.Sqrt( dx * dx + dy * dy );
			if ( bulge == 0 || chord == 0 )
			{
				pen.MoveBy( dx, dy );
				return;
			}
			// The bulge is the arc height over half the chord, times 127: the tangent of a quarter
			// of the included angle.
			double sweep = 4 * System.Math.Atan( bulge / 127.0 );
			double radius = chord / ( 2 * System.Math.Sin( System.Math.Abs( sweep ) / 2 ) );
			double chordAngle = System.Math.Atan2( dy, dx );
			double toCenter = chordAngle + ( sweep > 0 ? 1 : -1 ) * ( System.Math.PI / 2 - System.Math.Abs( sweep ) / 2 );
			double centerX = pen.X + radius * System.Math.Cos( toCenter );
			double centerY = pen.Y + radius * System.Math.Sin( toCenter );
			double startAngle = System.Math.Atan2( pen.Y - centerY, pen.X - centerX );
			double endX = pen.X + dx;
			double endY = pen.Y + dy;
			int segments = System.Math.Max( 1, (int)System.Math.Ceiling( System.Math.Abs( sweep ) / ( System.Math.PI / 4 ) * SegmentsPerOctant ) );
			for ( int k = 1; k < segments; k++ )
			{
				double angle = startAngle + sweep * k / segments;
				pen.MoveTo( centerX + radius * System.Math.Cos( angle ), centerY + radius * System.Math.Sin( angle ) );
			}
			pen.MoveTo( endX, endY );
		}

		public override string ToString()
		{
			return description_ + " (" + shapeIndex_ + ")";
		}

		/// <summary>
		/// The drawing pen: its position, whether it draws, its scale and its saved positions.
		/// </summary>
		private class Pen
		{
			private readonly GeneralShape2D shape_;
			private readonly Stack<Point2D> stack_ = new Stack<Point2D>();
			private bool down_ = true;
			private bool started_;

			public Pen( GeneralShape2D shape )
			{
				shape_ = shape;
			}

			public double X;
			public double Y;
			public double Scale = 1.0;

			public bool Down
			{
				get { return down_; }
				set
				{
					down_ = value;
					started_ = false;
				}
			}

			public void MoveBy( double dx, double dy )
			{
				MoveTo( X + dx, Y + dy );
			}

			/// <summary>
			/// Moves to (x, y), drawing a line there when the pen is down.
			/// </summary>
			public void MoveTo( double x, double y )
			{
				if ( down_ )
				{
					if ( !started_ )
					{
						shape_.MoveTo( X, Y );
						started_ = true;
					}
					shape_.LineTo( x, y );
				}
				X = x;
				Y = y;
			}

			public void Push()
			{
				stack_.Push( new Point2D( X, Y ) );
			}

			public void Pop()
			{
				if ( stack_.Count == 0 )
					return;
				Point2D p = stack_.Pop();
				X = p.X;
				Y = p.Y;
				started_ = false;
			}
		}
	}
}
