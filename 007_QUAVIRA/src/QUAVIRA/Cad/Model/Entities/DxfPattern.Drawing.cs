using System.Collections.Generic;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.Drawing.Wireframe;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Dwg;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Model.Entities
{
	public partial class DxfPattern
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public DxfPattern()
		{
		}

		/// <summary>
		/// Constructor taking the name.
		/// </summary>
		public DxfPattern( string name )
		{
			name_ = name;
		}

		/// <summary>
		/// Reads <paramref name="count"/> definition lines from DXF groups (53 angle in degrees,
		/// 43/44 base point, 45/46 offset, 79 dash count, 49 dash lengths); the reader stops on
		/// the first group after them.
		/// </summary>
		internal void DxfReadPatternLines( DxfReader reader, int count )
		{
			Line line = null;
			while ( true )
			{
				object value = reader.CurrentToken.Value;
				switch ( reader.CurrentToken.GroupCode )
				{
					case 53:
						if ( lines_.Count == count )
							return;
						line = new Line();
						lines_.Add( line );
						line.Angle = (double)value * System.Math.PI / 180;
						break;
					case 43:
						line.BasePoint = new Point2D( (double)value, line.BasePoint.Y );
						break;
					case 44:
						line.BasePoint = new Point2D( line.BasePoint.X, (double)value );
						break;
					case 45:
						line.Offset = new Vector2D( (double)value, line.Offset.Y );
						break;
					case 46:
						line.Offset = new Vector2D( line.Offset.X, (double)value );
						break;
					case 79:
						break;
					case 49:
						line.DashLengths.Add( (double)value );
						break;
					default:
						return;
				}
				reader.AdvanceToken();
			}
		}

		/// <summary>
		/// Writes the definition lines as DXF groups, after their count (78).
		/// </summary>
		internal void WriteTo( DxfWriter writer )
		{
			writer.WriteValue( 78, (short)lines_.Count );
			foreach ( Line line in lines_ )
			{
				writer.WriteValue( 53, line.Angle * 180 / System.Math.PI );
				writer.WriteValue( 43, line.BasePoint.X );
				writer.WriteValue( 44, line.BasePoint.Y );
				writer.WriteValue( 45, line.Offset.X );
				writer.WriteValue( 46, line.Offset.Y );
				writer.WriteValue( 79, (short)line.DashLengths.Count );
				foreach ( double dash in line.DashLengths )
					writer.WriteValue( 49, dash );
			}
		}

		/// <summary>
		/// Reads the definition lines from a DWG record.
		/// </summary>
		internal void ReadDefinitionLines( DwgBitReader reader )
		{
			int count = reader.ReadBitShort();
			for ( int i = 0; i < count; ++i )
			{
				Line line = new Line();
				line.Angle = reader.ReadBitDouble();
				line.BasePoint = new Point2D( reader.ReadBitDouble(), reader.ReadBitDouble() );
				line.Offset = new Vector2D( reader.ReadBitDouble(), reader.ReadBitDouble() );
				int dashCount = reader.ReadBitShort();
				for ( int j = 0; j < dashCount; ++j )
					line.DashLengths.Add( reader.ReadBitDouble() );
				lines_.Add( line );
			}
		}

		/// <summary>
		/// Writes the definition lines to a DWG record, as <see cref="ReadDefinitionLines"/>
		/// reads them.
		/// </summary>
		internal void Write( DwgBitWriter writer )
		{
			writer.WriteBitShort( (short)lines_.Count );
			foreach ( Line line in lines_ )
			{
				writer.WriteBitDouble( line.Angle );
				writer.WriteBitDouble( line.BasePoint.X );
				writer.WriteBitDouble( line.BasePoint.Y );
				writer.WriteBitDouble( line.Offset.X );
				writer.WriteBitDouble( line.Offset.Y );
				writer.WriteBitShort( (short)line.DashLengths.Count );
				foreach ( double dash in line.DashLengths )
					writer.WriteBitDouble( dash );
			}
		}

		/// <summary>
		/// A copy of the pattern with copies of its lines.
		/// </summary>
		internal DxfPattern Clone()
		{
			DxfPattern clone = new DxfPattern( name_ );
			clone.description_ = description_;
			foreach ( Line line in lines_ )
			{
				Line copy = new Line();
				copy.Angle = line.Angle;
				copy.BasePoint = line.BasePoint;
				copy.Offset = line.Offset;
				copy.DashLengths.AddRange( line.DashLengths );
				clone.lines_.Add( copy );
			}
			return clone;
		}

		/// <summary>
		/// Carries the lines into a new coordinate system by <paramref name="transform"/>: base
		/// points, offsets and directions are transformed, dashes scale along their lines.
		/// </summary>
		internal void TransformBy( Matrix4D transform )
		{
			foreach ( Line line in lines_ )
			{
				Vector3D direction = transform.Transform( new Vector3D( System.Math.Cos( line.Angle ), System.Math.Sin( line.Angle ), 0 ) );
				Vector3D offset = transform.Transform( new Vector3D( line.Offset.X, line.Offset.Y, 0 ) );
				double scale = direction.GetLength();
				line.BasePoint = transform.TransformTo2D( line.BasePoint );
				line.Offset = new Vector2D( offset.X, offset.Y );
				line.Angle = System.Math.Atan2( direction.Y, direction.X );
				for ( int i = 0; i < line.DashLengths.Count; ++i )
					line.DashLengths[i] *= scale;
			}
		}

		/// <summary>
		/// The pieces of the pattern's lines inside <paramref name="loops"/> (even-odd), in the
		/// coordinates of the loops, with the dashes applied; a dot gives a piece of one point.
		/// <paramref name="overflow"/> is set, and nothing is returned, when more lines than
		/// <paramref name="maxLineCount"/> or more dashes than <paramref name="maxDashCount"/>
		/// would be needed.
		/// </summary>
		internal List<Polyline2D> GetSegments( IList<Polyline2D> loops, int maxLineCount, int maxDashCount, out bool overflow )
		{
			List<Polyline2D> segments = new List<Polyline2D>();
			overflow = false;
			int lineCount = 0, dashCount = 0;
			foreach ( Line line in lines_ )
			{
				Vector2D direction = new Vector2D( System.Math.Cos( line.Angle ), System.Math.Sin( line.Angle ) );
				Vector2D normal = new Vector2D( -direction.Y, direction.X );
				double spacing = line.Offset.X * normal.X + line.Offset.Y * normal.Y;
				if ( System.Math.Abs( spacing ) < 1e-12 )
					continue;
				double min = double.MaxValue, max = double.MinValue;
				foreach ( Polyline2D loop in loops )
					foreach ( Point2D point in loop )
					{
						double s = ( point.X - line.BasePoint.X ) * normal.X + ( point.Y - line.BasePoint.Y ) * normal.Y;
						min = System.Math.Min( min, s );
						max = System.Math.Max( max, s );
					}
				if ( min > max )
					continue;
				long first = (long)System.Math.Ceiling( System.Math.Min( min / spacing, max / spacing ) );
				long last = (long)System.Math.Floor( System.Math.Max( min / spacing, max / spacing ) );
				lineCount += (int)System.Math.Max( 0, last - first + 1 );
				if ( lineCount > maxLineCount )
				{
					overflow = true;
					return new List<Polyline2D>();
				}
				double period = 0;
				foreach ( double dash in line.DashLengths )
					period += System.Math.Abs( dash );
				for ( long k = first; k <= last; ++k )
				{
					Point2D origin = line.BasePoint + k * line.Offset;
					List<double> crossings = GetCrossings( loops, origin, direction, normal );
					for ( int i = 0; i + 1 < crossings.Count; i += 2 )
					{
						double t0 = crossings[i], t1 = crossings[i + 1];
						if ( period <= 0 )
						{
							segments.Add( new Polyline2D( origin + t0 * direction, origin + t1 * direction ) );
							continue;
						}
						double position = System.Math.Floor( t0 / period ) * period;
						while ( position < t1 )
						{
							foreach ( double dash in line.DashLengths )
							{
								double start = position, end = position + System.Math.Abs( dash );
								position = end;
								if ( dash < 0 || end < t0 || start > t1 )
									continue;
								if ( ++dashCount > maxDashCount )
								{
									overflow = true;
									return new List<Polyline2D>();
								}
								double a = System.Math.Max( start, t0 ), b = System.Math.Min( end, t1 );
								segments.Add( new Polyline2D( origin + a * direction, origin + b * direction ) );
							}
						}
					}
				}
			}
			return segments;
		}

		/// <summary>
		/// Where the line through <paramref name="origin"/> along <paramref name="direction"/>
		/// crosses the loops, as sorted distances from the origin.
		/// </summary>
		static List<double> GetCrossings( IList<Polyline2D> loops, Point2D origin, Vector2D direction, Vector2D normal )
		{
			List<double> crossings = new List<double>();
			foreach ( Polyline2D loop in loops )
			{
				int count = loop.Count;
				for ( int i = 0; i < count; ++i )
				{
					Point2D p = loop[i], q = loop[( i + 1 ) % count];
					double sp = ( p.X - origin.X ) * normal.X + ( p.Y - origin.Y ) * normal.Y;
					double sq = ( q.X - origin.X ) * normal.X + ( q.Y - origin.Y ) * normal.Y;
					if ( ( sp > 0 ) == ( sq > 0 ) )
						continue;
					double f = sp / ( sp - sq );
					double x = p.X + f * ( q.X - p.X ) - origin.X, y = p.Y + f * ( q.Y - p.Y ) - origin.Y;
					crossings.Add( x * direction.X + y * direction.Y );
				}
			}
			crossings.Sort();
			return crossings;
		}

		/// <summary>
		/// Draws the pattern of <paramref name="hatch"/> inside the loops of
		/// <paramref name="drawable"/> through a 2D drawer (the limits on line and dash counts
		/// were checked by the drawable).
		/// </summary>
		internal void Draw( DxfHatch hatch, HatchDrawable drawable, DrawableDrawContext drawContext, IDrawer2D drawer )
		{
			List<Polyline2D> loops = new List<Polyline2D>();
			foreach ( HatchDrawable.HatchBoundary boundary in drawable.Boundaries )
				foreach ( HatchDrawable.HatchLoop loop in boundary.Loops )
					loops.Add( loop.Polyline );
			bool overflow;
			Matrix4D toDcs = drawContext.CurrentCoordSystem.OcsToDcs * drawable.Transform;
			foreach ( Polyline2D segment in GetSegments( loops, int.MaxValue, int.MaxValue, out overflow ) )
			{
				List<Point2D> points = new List<Point2D>( segment.Count );
				foreach ( Point2D point in segment )
					points.Add( toDcs.TransformTo2D( point ) );
				drawer.DrawLines( points, false );
			}
		}
	}
}
