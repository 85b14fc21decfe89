using System.Collections.Generic;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Dwg;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Model.Entities
{
	public partial class DxfHatch
	{
		public partial class BoundaryPath
		{
			/// <summary>
			/// Constructor.
			/// </summary>
			public BoundaryPath()
			{
			}

			/// <summary>
			/// Constructor taking the path type.
			/// </summary>
			public BoundaryPath( BoundaryPathType type )
			{
				type_ = type;
			}

			/// <summary>
			/// The edges of a path that is no polyline.
			/// </summary>
			public List<Edge> Edges
			{
				get => edges_;
			}

			/// <summary>
			/// Visits the edges of a path that is given by edges.
			/// </summary>
			public void Accept( IEdgeVisitor visitor )
			{
				foreach ( Edge edge in edges_ )
					edge.Accept( visitor );
			}

			/// <summary>
			/// Writes the path to a DWG record: its type, then the polyline or the edges (each
			/// written by the writer's edge visit).
			/// </summary>
			internal void Accept( DwgEntityWriter writer )
			{
				DwgBitWriter stream = writer.RecordWriter;
				stream.WriteBitLong( (int)type_ );
				if ( ( type_ & BoundaryPathType.Polyline ) != 0 )
				{
					Polyline polyline = polylineData_ ?? new Polyline();
					bool hasBulges = polyline.HasBulges;
					stream.WriteBit( hasBulges );
					stream.WriteBit( polyline.Closed );
					stream.WriteBitLong( polyline.Vertices.Count );
					foreach ( Polyline.Vertex vertex in polyline.Vertices )
					{
						stream.WriteRawPoint2D( vertex.Position );
						if ( hasBulges )
							stream.WriteBitDouble( vertex.Bulge );
					}
				}
				else
				{
					stream.WriteBitLong( edges_.Count );
					Accept( (IEdgeVisitor)writer );
				}
			}

			/// <summary>
			/// Reads the path from a DWG record, as <see cref="Accept(DwgEntityWriter)"/> writes it.
			/// </summary>
			internal void ReadBoundaryPath( DwgEntityReader reader )
			{
				DwgBitReader stream = reader.CurrentStream;
				type_ = (BoundaryPathType)stream.ReadBitLong();
				if ( ( type_ & BoundaryPathType.Polyline ) != 0 )
				{
					polylineData_ = new Polyline();
					bool hasBulges = stream.ReadBit();
					polylineData_.Closed = stream.ReadBit();
					int count = stream.ReadBitLong();
					for ( int i = 0; i < count; ++i )
					{
						Point2D position = stream.ReadRawPoint2D();
						polylineData_.Vertices.Add( new Polyline.Vertex( position, hasBulges ? stream.ReadBitDouble() : 0 ) );
					}
					return;
				}
				int edgeCount = stream.ReadBitLong();
				for ( int i = 0; i < edgeCount; ++i )
				{
					switch ( stream.ReadByte() )
					{
						case 1:
							edges_.Add( new LineEdge( stream.ReadRawPoint2D(), stream.ReadRawPoint2D() ) );
							break;
						case 2:
						{
							ArcEdge arc = new ArcEdge();
							arc.Center = stream.ReadRawPoint2D();
							arc.Radius = stream.ReadBitDouble();
							arc.StartAngle = stream.ReadBitDouble();
							arc.EndAngle = stream.ReadBitDouble();
							arc.CounterClockWise = stream.ReadBit();
							edges_.Add( arc );
							break;
						}
						case 3:
						{
							EllipseEdge ellipse = new EllipseEdge();
							ellipse.Center = stream.ReadRawPoint2D();
							ellipse.MajorAxisEndPoint = (Vector2D)stream.ReadRawPoint2D();
							ellipse.MinorToMajorRatio = stream.ReadBitDouble();
							ellipse.StartAngle = stream.ReadBitDouble();
							ellipse.EndAngle = stream.ReadBitDouble();
							ellipse.CounterClockWise = stream.ReadBit();
							edges_.Add( ellipse );
							break;
						}
						case 4:
						{
							SplineEdge spline = new SplineEdge();
							spline.Degree = stream.ReadBitLong();
							spline.Rational = stream.ReadBit();
							spline.Periodic = stream.ReadBit();
							int knotCount = stream.ReadBitLong();
							int pointCount = stream.ReadBitLong();
							for ( int k = 0; k < knotCount; ++k )
								spline.Knots.Add( stream.ReadBitDouble() );
							for ( int k = 0; k < pointCount; ++k )
							{
								spline.ControlPoints.Add( stream.ReadRawPoint2D() );
								if ( spline.Rational )
									spline.Weights.Add( stream.ReadBitDouble() );
							}
							if ( reader.Context.Version > DxfVersion.Dxf21 )
							{
								int fitCount = stream.ReadBitLong();
								if ( fitCount > 0 )
								{
									spline.FitPointData = new SplineEdge.FitData();
									for ( int k = 0; k < fitCount; ++k )
										spline.FitPointData.FitPoints.Add( stream.ReadRawPoint2D() );
									spline.FitPointData.StartTangent = (Vector2D)stream.ReadRawPoint2D();
									spline.FitPointData.EndTangent = (Vector2D)stream.ReadRawPoint2D();
								}
							}
							edges_.Add( spline );
							break;
						}
					}
				}
			}

			/// <summary>
			/// Reads <paramref name="count"/> edges from DXF groups (72 type, then the edge's own
			/// groups); the reader stops on the first group after them.
			/// </summary>
			internal void DxfReadEdgesProperties( int count, DxfReader reader )
			{
				for ( int i = 0; i < count && reader.CurrentToken.GroupCode == 72; ++i )
				{
					int type = (short)reader.CurrentToken.Value;
					reader.AdvanceToken();
					Edge edge;
					switch ( type )
					{
						case 1:
							edge = new LineEdge();
							break;
						case 2:
							edge = new ArcEdge();
							break;
						case 3:
							edge = new EllipseEdge();
							break;
						default:
							edge = new SplineEdge();
							break;
					}
					while ( reader.CurrentToken.GroupCode != 72 && edge.ReadGroup( reader.CurrentToken.GroupCode, reader.CurrentToken.Value ) )
						reader.AdvanceToken();
					edges_.Add( edge );
				}
			}

			/// <summary>
			/// Writes the edges as DXF groups.
			/// </summary>
			internal void WriteEdges( DxfWriter writer )
			{
				writer.WriteValue( 93, edges_.Count );
				foreach ( Edge edge in edges_ )
					edge.WriteTo( writer );
			}

			/// <summary>
			/// The closed outline of the path in the hatch's coordinate system, arcs, ellipses and
			/// splines flattened.
			/// </summary>
			internal Polyline2D GetLoop( GraphicsConfig config )
			{
				if ( polylineData_ != null && ( type_ & BoundaryPathType.Polyline ) != 0 )
					return EntityDrawingUtil.GetPolyline2D( config, polylineData_, true );
				Polyline2D loop = new Polyline2D( true );
				foreach ( Edge edge in edges_ )
					edge.AddPoints( loop, config );
				if ( loop.Count > 1 && loop[0] == loop[loop.Count - 1] )
					loop.RemoveAt( loop.Count - 1 );
				return loop;
			}

			/// <summary>
			/// Carries the path into a new coordinate system by <paramref name="transform"/>.
			/// </summary>
			internal void TransformBy( Matrix4D transform )
			{
				if ( polylineData_ != null )
				{
					bool mirrored = transform.M00 * transform.M11 - transform.M01 * transform.M10 < 0;
					foreach ( Polyline.Vertex vertex in polylineData_.Vertices )
					{
						vertex.Position = transform.TransformTo2D( vertex.Position );
						if ( mirrored )
							vertex.Bulge = -vertex.Bulge;
					}
				}
				foreach ( Edge edge in edges_ )
					edge.TransformBy( transform );
			}

			/// <summary>
			/// A copy of the path with copies of its polyline and edges; the boundary objects are
			/// shared.
			/// </summary>
			internal BoundaryPath Clone()
			{
				BoundaryPath clone = new BoundaryPath( type_ );
				clone.boundaryObjects_.AddRange( boundaryObjects_ );
				if ( polylineData_ != null )
				{
					clone.polylineData_ = new Polyline();
					clone.polylineData_.Closed = polylineData_.Closed;
					foreach ( Polyline.Vertex vertex in polylineData_.Vertices )
						clone.polylineData_.Vertices.Add( new Polyline.Vertex( vertex.Position, vertex.Bulge ) );
				}
				foreach ( Edge edge in edges_ )
					clone.edges_.Add( edge.Clone() );
				return clone;
			}

			readonly List<Edge> edges_ = new List<Edge>();

			/// <summary>
			/// Visitor of the kinds of edge.
			/// </summary>
			public interface IEdgeVisitor
			{
				/// <summary>Visits a line edge.</summary>
				void Visit( LineEdge edge );

				/// <summary>Visits an arc edge.</summary>
				void Visit( ArcEdge edge );

				/// <summary>Visits an ellipse edge.</summary>
				void Visit( EllipseEdge edge );

				/// <summary>Visits a spline edge.</summary>
				void Visit( SplineEdge edge );
			}

			/// <summary>
			/// An edge of a boundary path, in the hatch's coordinate system.
			/// </summary>
			public abstract class Edge
			{
				/// <summary>
				/// Calls the visitor's overload for this edge's kind.
				/// </summary>
				public abstract void Accept( IEdgeVisitor visitor );

				internal abstract bool ReadGroup( int code, object value );

				internal abstract void WriteTo( DxfWriter writer );

				/// <summary>
				/// Adds the edge's points, the start included, to <paramref name="loop"/>.
				/// </summary>
				internal abstract void AddPoints( Polyline2D loop, GraphicsConfig config );

				internal abstract void TransformBy( Matrix4D transform );

				internal abstract Edge Clone();

				/// <summary>
				/// A point with one coordinate replaced (DXF gives X and Y in separate groups).
				/// </summary>
				internal static Point2D Set( Point2D point, bool x, double value )
				{
					return x ? new Point2D( value, point.Y ) : new Point2D( point.X, value );
				}

				/// <summary>
				/// Adds the points of an elliptical arc from <paramref name="start"/> to
				/// <paramref name="end"/> (parameters, radians), counter-clockwise or not.
				/// </summary>
				internal static void AddArc( Polyline2D loop, GraphicsConfig config, Point2D center, Vector2D major, double ratio,
					double start, double end, bool counterClockWise )
				{
					Vector2D minor = ratio * new Vector2D( -major.Y, major.X );
					double sweep = end - start;
					if ( counterClockWise )
					{
						while ( sweep <= 0 )
							sweep += 2 * System.Math.PI;
					}
					else
					{
						// Clockwise edges store their angles mirrored: the arc runs from -start to
						// -end.
						start = -start;
						sweep = -end - start;
						while ( sweep >= 0 )
							sweep -= 2 * System.Math.PI;
					}
					if ( System.Math.Abs( sweep ) > 2 * System.Math.PI )
						sweep = System.Math.Sign( sweep ) * 2 * System.Math.PI;
					int n = EntityDrawingUtil.GetArcSegmentCount( config, sweep );
					for ( int i = 0; i <= n; ++i )
					{
						double angle = start + sweep * i / n;
						loop.Add( center + System.Math.Cos( angle ) * major + System.Math.Sin( angle ) * minor );
					}
				}
			}

			/// <summary>
			/// A straight edge.
			/// </summary>
			public class LineEdge : Edge
			{
				/// <summary>Constructor.</summary>
				public LineEdge()
				{
				}

				/// <summary>Constructor taking the end points.</summary>
				public LineEdge( Point2D start, Point2D end )
				{
					Start = start;
					End = end;
				}

				/// <summary>The start point.</summary>
				public Point2D Start { get; set; }

				/// <summary>The end point.</summary>
				public Point2D End { get; set; }

				/// <inheritdoc />
				public override void Accept( IEdgeVisitor visitor )
				{
					visitor.Visit( this );
				}

				internal override bool ReadGroup( int code, object value )
				{
					switch ( code )
					{
						case 10: Start = Set( Start, true, (double)value ); return true;
						case 20: Start = Set( Start, false, (double)value ); return true;
						case 11: End = Set( End, true, (double)value ); return true;
						case 21: End = Set( End, false, (double)value ); return true;
					}
					return false;
				}

				internal override void WriteTo( DxfWriter writer )
				{
					writer.WriteValue( 72, (short)1 );
					writer.WriteValue( 10, Start.X );
					writer.WriteValue( 20, Start.Y );
					writer.WriteValue( 11, End.X );
					writer.WriteValue( 21, End.Y );
				}

				internal override void AddPoints( Polyline2D loop, GraphicsConfig config )
				{
					loop.Add( Start );
					loop.Add( End );
				}

				internal override void TransformBy( Matrix4D transform )
				{
					Start = transform.TransformTo2D( Start );
					End = transform.TransformTo2D( End );
				}

				internal override Edge Clone()
				{
					return new LineEdge( Start, End );
				}
			}

			/// <summary>
			/// A circular arc edge; angles in radians.
			/// </summary>
			public class ArcEdge : Edge
			{
				/// <summary>The center.</summary>
				public Point2D Center { get; set; }

				/// <summary>The radius.</summary>
				public double Radius { get; set; }

				/// <summary>The start angle.</summary>
				public double StartAngle { get; set; }

				/// <summary>The end angle.</summary>
				public double EndAngle { get; set; }

				/// <summary>Whether the arc runs counter-clockwise.</summary>
				public bool CounterClockWise { get; set; } = true;

				/// <inheritdoc />
				public override void Accept( IEdgeVisitor visitor )
				{
					visitor.Visit( this );
				}

				internal override bool ReadGroup( int code, object value )
				{
					switch ( code )
					{
						case 10: Center = Set( Center, true, (double)value ); return true;
						case 20: Center = Set( Center, false, (double)value ); return true;
						case 40: Radius = (double)value; return true;
						case 50: StartAngle = (double)value * System.Math.PI / 180; return true;
						case 51: EndAngle = (double)value * System.Math.PI / 180; return true;
						case 73: CounterClockWise = (short)value != 0; return true;
					}
					return false;
				}

				internal override void WriteTo( DxfWriter writer )
				{
					writer.WriteValue( 72, (short)2 );
					writer.WriteValue( 10, Center.X );
					writer.WriteValue( 20, Center.Y );
					writer.WriteValue( 40, Radius );
					writer.WriteValue( 50, StartAngle * 180 / System.Math.PI );
					writer.WriteValue( 51, EndAngle * 180 / System.Math.PI );
					writer.WriteValue( 73, (short)( CounterClockWise ? 1 : 0 ) );
				}

				internal override void AddPoints( Polyline2D loop, GraphicsConfig config )
				{
					AddArc( loop, config, Center, new Vector2D( Radius, 0 ), 1, StartAngle, EndAngle, CounterClockWise );
				}

				internal override void TransformBy( Matrix4D transform )
				{
					Vector3D x = transform.Transform( Vector3D.XAxis );
					double rotation = System.Math.Atan2( x.Y, x.X );
					bool mirrored = transform.M00 * transform.M11 - transform.M01 * transform.M10 < 0;
					Center = transform.TransformTo2D( Center );
					Radius *= x.GetLength();
					// Counter-clockwise angles turn with the rotation; clockwise ones are stored
					// mirrored, so they turn the other way. A mirror also reverses the direction.
					double sign = CounterClockWise ^ mirrored ? 1 : -1;
					StartAngle += sign * rotation;
					EndAngle += sign * rotation;
					if ( mirrored )
						CounterClockWise = !CounterClockWise;
				}

				internal override Edge Clone()
				{
					return (Edge)MemberwiseClone();
				}
			}

			/// <summary>
			/// An elliptical arc edge; the major axis from the center, angles (parameters) in
			/// radians.
			/// </summary>
			public class EllipseEdge : Edge
			{
				/// <summary>The center.</summary>
				public Point2D Center { get; set; }

				/// <summary>The end of the major axis, relative to the center.</summary>
				public Vector2D MajorAxisEndPoint { get; set; }

				/// <summary>The ratio of the minor axis to the major axis.</summary>
				public double MinorToMajorRatio { get; set; }

				/// <summary>The start parameter.</summary>
				public double StartAngle { get; set; }

				/// <summary>The end parameter.</summary>
				public double EndAngle { get; set; }

				/// <summary>Whether the arc runs counter-clockwise.</summary>
				public bool CounterClockWise { get; set; } = true;

				/// <inheritdoc />
				public override void Accept( IEdgeVisitor visitor )
				{
					visitor.Visit( this );
				}

				internal override bool ReadGroup( int code, object value )
				{
					switch ( code )
					{
						case 10: Center = Set( Center, true, (double)value ); return true;
						case 20: Center = Set( Center, false, (double)value ); return true;
						case 11: MajorAxisEndPoint = new Vector2D( (double)value, MajorAxisEndPoint.Y ); return true;
						case 21: MajorAxisEndPoint = new Vector2D( MajorAxisEndPoint.X, (double)value ); return true;
						case 40: MinorToMajorRatio = (double)value; return true;
						case 50: StartAngle = (double)value * System.Math.PI / 180; return true;
						case 51: EndAngle = (double)value * System.Math.PI / 180; return true;
						case 73: CounterClockWise = (short)value != 0; return true;
					}
					return false;
				}

				internal override void WriteTo( DxfWriter writer )
				{
					writer.WriteValue( 72, (short)3 );
					writer.WriteValue( 10, Center.X );
					writer.WriteValue( 20, Center.Y );
					writer.WriteValue( 11, MajorAxisEndPoint.X );
					writer.WriteValue( 21, MajorAxisEndPoint.Y );
					writer.WriteValue( 40, MinorToMajorRatio );
					writer.WriteValue( 50, StartAngle * 180 / System.Math.PI );
					writer.WriteValue( 51, EndAngle * 180 / System.Math.PI );
					writer.WriteValue( 73, (short)( CounterClockWise ? 1 : 0 ) );
				}

				internal override void AddPoints( Polyline2D loop, GraphicsConfig config )
				{
					AddArc( loop, config, Center, MajorAxisEndPoint, MinorToMajorRatio, StartAngle, EndAngle, CounterClockWise );
				}

				internal override void TransformBy( Matrix4D transform )
				{
					bool mirrored = transform.M00 * transform.M11 - transform.M01 * transform.M10 < 0;
					Center = transform.TransformTo2D( Center );
					Vector3D major = transform.Transform( new Vector3D( MajorAxisEndPoint.X, MajorAxisEndPoint.Y, 0 ) );
					MajorAxisEndPoint = new Vector2D( major.X, major.Y );
					if ( mirrored )
						CounterClockWise = !CounterClockWise;
				}

				internal override Edge Clone()
				{
					return (Edge)MemberwiseClone();
				}
			}

			/// <summary>
			/// A spline edge.
			/// </summary>
			public class SplineEdge : Edge
			{
				/// <summary>The degree.</summary>
				public int Degree { get; set; } = 3;

				/// <summary>Whether the control points have weights.</summary>
				public bool Rational { get; set; }

				/// <summary>Whether the spline is periodic.</summary>
				public bool Periodic { get; set; }

				/// <summary>The knots.</summary>
				public List<double> Knots { get; } = new List<double>();

				/// <summary>The control points.</summary>
				public List<Point2D> ControlPoints { get; } = new List<Point2D>();

				/// <summary>The weights of a rational spline.</summary>
				public List<double> Weights { get; } = new List<double>();

				/// <summary>The fit points with their end tangents, or null.</summary>
				public FitData FitPointData { get; set; }

				/// <inheritdoc />
				public override void Accept( IEdgeVisitor visitor )
				{
					visitor.Visit( this );
				}

				internal override bool ReadGroup( int code, object value )
				{
					switch ( code )
					{
						case 94: Degree = (int)value; return true;
						case 73: Rational = (short)value != 0; return true;
						case 74: Periodic = (short)value != 0; return true;
						case 95:
						case 96:
							return true;
						case 40: Knots.Add( (double)value ); return true;
						case 10: ControlPoints.Add( new Point2D( (double)value, 0 ) ); return true;
						case 20: ControlPoints[ControlPoints.Count - 1] = Set( ControlPoints[ControlPoints.Count - 1], false, (double)value ); return true;
						case 42: Weights.Add( (double)value ); return true;
						case 97:
							FitPointData = new FitData();
							return true;
						case 11: FitPointData.FitPoints.Add( new Point2D( (double)value, 0 ) ); return true;
						case 21: FitPointData.FitPoints[FitPointData.FitPoints.Count - 1] = Set( FitPointData.FitPoints[FitPointData.FitPoints.Count - 1], false, (double)value ); return true;
						case 12: FitPointData.StartTangent = new Vector2D( (double)value, FitPointData.StartTangent.Y ); return true;
						case 22: FitPointData.StartTangent = new Vector2D( FitPointData.StartTangent.X, (double)value ); return true;
						case 13: FitPointData.EndTangent = new Vector2D( (double)value, FitPointData.EndTangent.Y ); return true;
						case 23: FitPointData.EndTangent = new Vector2D( FitPointData.EndTangent.X, (double)value ); return true;
					}
					return false;
				}

				internal override void WriteTo( DxfWriter writer )
				{
					writer.WriteValue( 72, (short)4 );
					writer.WriteValue( 94, Degree );
					writer.WriteValue( 73, (short)( Rational ? 1 : 0 ) );
					writer.WriteValue( 74, (short)( Periodic ? 1 : 0 ) );
					writer.WriteValue( 95, Knots.Count );
					writer.WriteValue( 96, ControlPoints.Count );
					foreach ( double knot in Knots )
						writer.WriteValue( 40, knot );
					for ( int i = 0; i < ControlPoints.Count; ++i )
					{
						writer.WriteValue( 10, ControlPoints[i].X );
						writer.WriteValue( 20, ControlPoints[i].Y );
						if ( Rational && i < Weights.Count )
							writer.WriteValue( 42, Weights[i] );
					}
					if ( FitPointData != null )
					{
						writer.WriteValue( 97, FitPointData.FitPoints.Count );
						foreach ( Point2D point in FitPointData.FitPoints )
						{
							writer.WriteValue( 11, point.X );
							writer.WriteValue( 21, point.Y );
						}
						writer.WriteValue( 12, FitPointData.StartTangent.X );
						writer.WriteValue( 22, FitPointData.StartTangent.Y );
						writer.WriteValue( 13, FitPointData.EndTangent.X );
						writer.WriteValue( 23, FitPointData.EndTangent.Y );
					}
				}

				internal override void AddPoints( Polyline2D loop, GraphicsConfig config )
				{
					List<Point3D> controlPoints = new List<Point3D>( ControlPoints.Count );
					foreach ( Point2D point in ControlPoints )
						controlPoints.Add( (Point3D)point );
					DxfSpline spline = new DxfSpline( Degree );
					spline.ControlPoints.AddRange( controlPoints );
					spline.Knots.AddRange( Knots );
					spline.Rational = Rational;
					spline.Weights.AddRange( Weights );
					if ( controlPoints.Count == 0 && FitPointData != null )
						foreach ( Point2D point in FitPointData.FitPoints )
							spline.FitPoints.Add( (Point3D)point );
					foreach ( Polyline3D polyline in spline.GetWcsPolylines( null ) )
						foreach ( Point3D point in polyline )
							loop.Add( (Point2D)point );
				}

				internal override void TransformBy( Matrix4D transform )
				{
					for ( int i = 0; i < ControlPoints.Count; ++i )
						ControlPoints[i] = transform.TransformTo2D( ControlPoints[i] );
					if ( FitPointData != null )
					{
						for ( int i = 0; i < FitPointData.FitPoints.Count; ++i )
							FitPointData.FitPoints[i] = transform.TransformTo2D( FitPointData.FitPoints[i] );
						Vector3D start = transform.Transform( new Vector3D( FitPointData.StartTangent.X, FitPointData.StartTangent.Y, 0 ) );
						Vector3D end = transform.Transform( new Vector3D( FitPointData.EndTangent.X, FitPointData.EndTangent.Y, 0 ) );
						FitPointData.StartTangent = new Vector2D( start.X, start.Y );
						FitPointData.EndTangent = new Vector2D( end.X, end.Y );
					}
				}

				internal override Edge Clone()
				{
					SplineEdge clone = new SplineEdge();
					clone.Degree = Degree;
					clone.Rational = Rational;
					clone.Periodic = Periodic;
					clone.Knots.AddRange( Knots );
					clone.ControlPoints.AddRange( ControlPoints );
					clone.Weights.AddRange( Weights );
					if ( FitPointData != null )
					{
						clone.FitPointData = new FitData();
						clone.FitPointData.FitPoints.AddRange( FitPointData.FitPoints );
						clone.FitPointData.StartTangent = FitPointData.StartTangent;
						clone.FitPointData.EndTangent = FitPointData.EndTangent;
					}
					return clone;
				}

				/// <summary>
				/// The fit points of a spline edge and its end tangents.
				/// </summary>
				public class FitData
				{
					/// <summary>The fit points.</summary>
					public List<Point2D> FitPoints { get; } = new List<Point2D>();

					/// <summary>The start tangent.</summary>
					public Vector2D StartTangent { get; set; }

					/// <summary>The end tangent.</summary>
					public Vector2D EndTangent { get; set; }
				}
			}

			public partial class Polyline : IVertex2DCollection
			{
				/// <summary>
				/// The vertices.
				/// </summary>
				public List<Vertex> Vertices
				{
					get => vertices_;
				}

				/// <summary>
				/// Whether the last vertex joins the first.
				/// </summary>
				public bool Closed
				{
					get => closed_;
					set => closed_ = value;
				}

				/// <summary>
				/// Whether any vertex has a bulge.
				/// </summary>
				public bool HasBulges
				{
					get
					{
						foreach ( Vertex vertex in vertices_ )
							if ( vertex.Bulge != 0 )
								return true;
						return false;
					}
				}

				int IVertex2DCollection.Count => vertices_.Count;

				IVertex2D IVertex2DCollection.GetIVertex2D( int index )
				{
					return vertices_[index];
				}

				/// <summary>
				/// Reads the polyline's DXF groups (72 has bulges, 73 closed, 93 count, 10/20 and
				/// 42 per vertex); the reader stops on the first group after them.
				/// </summary>
				internal void DxfReadProperties( DxfReader reader )
				{
					bool reading = true;
					while ( reading )
					{
						object value = reader.CurrentToken.Value;
						switch ( reader.CurrentToken.GroupCode )
						{
							case 72:
							case 93:
								break;
							case 73:
								closed_ = (short)value != 0;
								break;
							case 10:
								vertices_.Add( new Vertex( new Point2D( (double)value, 0 ) ) );
								break;
							case 20:
								vertices_[vertices_.Count - 1].Position = new Point2D( vertices_[vertices_.Count - 1].Position.X, (double)value );
								break;
							case 42:
								vertices_[vertices_.Count - 1].Bulge = (double)value;
								break;
							default:
								reading = false;
								continue;
						}
						reader.AdvanceToken();
					}
				}

				/// <summary>
				/// Writes the polyline as DXF groups.
				/// </summary>
				internal void WriteTo( DxfWriter writer )
				{
					bool hasBulges = HasBulges;
					writer.WriteValue( 72, (short)( hasBulges ? 1 : 0 ) );
					writer.WriteValue( 73, (short)( closed_ ? 1 : 0 ) );
					writer.WriteValue( 93, vertices_.Count );
					foreach ( Vertex vertex in vertices_ )
					{
						writer.WriteValue( 10, vertex.Position.X );
						writer.WriteValue( 20, vertex.Position.Y );
						if ( hasBulges )
							writer.WriteValue( 42, vertex.Bulge );
					}
				}

				readonly List<Vertex> vertices_ = new List<Vertex>();
				bool closed_ = true;

				public partial class Vertex : IVertex2D
				{
					/// <summary>Constructor.</summary>
					public Vertex()
					{
					}

					/// <summary>Constructor taking the position.</summary>
					public Vertex( Point2D position )
					{
						Position = position;
					}

					/// <summary>Constructor taking the position and the bulge.</summary>
					public Vertex( Point2D position, double bulge )
					{
						Position = position;
						Bulge = bulge;
					}

					/// <summary>The position.</summary>
					public Point2D Position { get; set; }

					/// <summary>The bulge of the segment that starts here.</summary>
					public double Bulge { get; set; }

					double IVertex2D.StartWidth => 0;

					double IVertex2D.EndWidth => 0;
				}
			}
		}
	}
}
