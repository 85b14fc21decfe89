/*
 * Holds one input edge stored bottom to top, its links to polygon neighbours and to the next edge
 * upwards in its bound, and the sweep state the clipper changes: current x, side, windings and
 * output end. Its ordering predicates decide positions in the clipper's edge lists. Process and
 * the span methods run when the sweep reaches the edge, and CloseAtTop ends polyline output.
 */
using System;

namespace QUAVIRA.Math.Geometry {
	partial class GarlaviaClipper3DT<T> {
		/// <summary>On construction, put lower point first.</summary>
		internal class MonotoneEdge {
			public EdgeOwner Owner;
			private PathEnd output;
			/// <summary>Coordinate of the lower end of the monotone edge.</summary>
			public Point3DT<T> Bottom;
			/// <summary>Coordinate of the upper end of the monotone edge.</summary>
			public Point3DT<T> Top;
			public MonotoneEdge PreviousInPolygon;
			public MonotoneEdge NextInPolygon;
			/// <summary>Next edge upwards in the same bound.</summary>
			public MonotoneEdge NextInBound;
			/// <summary>Reciprocal slope, (Top.X - Bottom.X) / (Top.Y - Bottom.Y).</summary>
			private double inverseSlope;
			/// <summary>X-coordinate of the edge at the current sweep line.</summary>
			public double CurrentX;
			/// <summary>
			/// 0 means the edge does not contribute; 1 and 2 are opposite sides, which FlipSide
			/// swaps by computing 3 - Side.
			/// </summary>
			public byte Side;
			/// <summary>
			/// True when input order runs from Bottom to Top.
			/// </summary>
			public bool IsAscending;
			public bool IsClipRegion;
			public bool IsCoincident;
			/// <summary>
			/// Winding of the edge's own region left of it; OtherWinding is the other region's
			/// winding there, read by IsInsideOther.
			/// </summary>
			public int OwnWinding;
			public int OtherWinding;

			public MonotoneEdge( EdgeOwner owner, bool isClipRegion, Point3DT<T> bottom, Point3DT<T> top, bool isAscending ) {
				this.Owner = owner;
				this.IsClipRegion = isClipRegion;
				this.Bottom = bottom;
				this.Top = top;
				this.IsAscending = isAscending;
				this.CalculateInverseSlope();
			}

			/// <summary>
			/// Assigning a path end also records this edge as the path's front or back edge, which
			/// PathEnd.Edge and GetOtherEdge rely on.
			/// </summary>
			public PathEnd Output {
				get {
					return output;
				}
				set {
					output = value;
					if ( output != null )
						output.SetEdge( this );
				}
			}

			public MonotoneEdge BottomNeighbour {
				get {
					if ( !IsAscending )
						return NextInPolygon;
					return PreviousInPolygon;
				}
			}

			public MonotoneEdge TopNeighbour {
				get {
					if ( !IsAscending )
						return PreviousInPolygon;
					return NextInPolygon;
				}
			}

			public bool IsHorizontal {
				get {
					return Bottom.Y == Top.Y;
				}
			}

			public bool IsInsideOther {
				get {
					return OtherWinding != 0;
				}
			}

			private void CalculateInverseSlope() {
				if ( Bottom.Position.Y != Top.Position.Y ) {
					inverseSlope = ( Top.X - Bottom.X ) / ( Top.Y - Bottom.Y );
					return;
				}
				// Horizontal edges are kept apart from the active edges, so the infinite slope is
				// never used for their x.
				inverseSlope = double.PositiveInfinity;
			}

			public void UpdateCurrentX( double y ) {
				// Measured from the top vertex: top (4, 10), inverse slope 0.5, y 6 gives 4 - 4 ×
				// 0.5 = 2.
				CurrentX = Top.X + ( y - Top.Y ) * inverseSlope;
			}

			/// <summary>Gets the point on the edge at the given coordinates, with interpolated z and tag.</summary>
			public Point3DT<T> GetPointAt( double x, double y ) {
				double factor;
				// The parameter is taken along the axis with the larger extent; bottom (0, 0), top
				// (10, 2) has inverse slope 5, so x 5 gives factor 0.5.
				if ( inverseSlope > -1d && inverseSlope < 1d )
					factor = ( y - Bottom.Y ) / ( Top.Y - Bottom.Y );
				else
					factor = ( x - Bottom.X ) / ( Top.X - Bottom.X );
				double z = factor * ( Top.Z - Bottom.Z ) + Bottom.Z;
				return new Point3DT<T>( new Point3D( x, y, z ), Bottom.Tag.Interpolate( Top.Tag, factor ) );
			}

			public bool IsRightOf( IGarlaviaClipOperation clipOperation, MonotoneEdge other ) {
				bool result;
				if ( CurrentX > other.CurrentX )
					result = true;
				else if ( CurrentX == other.CurrentX )
					result = IsRightOfBySlope( clipOperation, other );
				else
					result = false;
				return result;
			}

			public Vector2D Direction {
				get {
					return new Vector2D( Top.X - Bottom.X, Top.Y - Bottom.Y );
				}
			}

			/// <summary>
			/// A positive cross product of directions puts this edge right; zero means collinear,
			/// settled by ResolveCoincidence.
			/// </summary>
			public bool IsRightOfBySlope( IGarlaviaClipOperation clipOperation, MonotoneEdge other ) {
				double crossProduct = Vector2D.CrossProduct( Direction, other.Direction );
				if ( crossProduct > 0d )
					return true;
				if ( crossProduct < 0d )
					return false;
				return ResolveCoincidence( clipOperation, other );
			}

			/// <summary>Marks one of two coincident edges and tells whether this edge goes after the other.</summary>
			public bool ResolveCoincidence( IGarlaviaClipOperation clipOperation, MonotoneEdge other ) {
				// Polygon edges go after polyline edges, and clip edges go after subject edges;
				// the edge that goes after is marked coincident.
				bool result = true;
				if ( Owner.IsPolygon ) {
					if ( other.Owner.IsPolygon ) {
						if ( !other.IsClipRegion || IsClipRegion ) {
							IsCoincident = true;
						}
						else {
							result = false;
							other.IsCoincident = true;
						}
					}
					else {
						result = false;
						other.IsCoincident = true;
					}
				}
				else {
					IsCoincident = true;
				}
				return result;
			}

			public bool IsRightOfAtBottom( MonotoneEdge other ) {
				bool result;
				if ( CurrentX > other.CurrentX )
					result = true;
				else if ( CurrentX != other.CurrentX )
					result = false;
				else if ( Bottom.X == other.Bottom.X && Bottom.Y == other.Bottom.Y )
					result = true;
				else
					result = Vector2D.CrossProduct( Direction, other.Direction ) <= 0d;
				return result;
			}

			public bool IsCounterClockwiseFrom( MonotoneEdge other ) {
				return Vector2D.CrossProduct( Direction, other.Direction ) > 0d;
			}

			public Segment2D GetSegment2D() {
				return new Segment2D( Bottom.X, Bottom.Y, Top.X, Top.Y );
			}

			public void AddPoint( Point3DT<T> point ) {
				output.AddPoint( point );
			}

			public void ExchangePathEnd( MonotoneEdge other ) {
				PathEnd thisOutput = Output;
				Output = other.Output;
				other.Output = thisOutput;
			}

			public void SetSideEvenOdd( int winding, bool reversed ) {
				if ( winding == 0 )
					Side = reversed ? (byte) 2 : (byte) 1;
				else
					Side = reversed ? (byte) 1 : (byte) 2;
			}

			/// <summary>
			/// Winding 0 outside gives side 1, or 2 when reversed; an edge whose step brings the
			/// winding back to 0 gets the other side; all deeper edges get 0.
			/// </summary>
			public void SetSideNonZero( int winding, bool reversed ) {
				if ( winding == 0 ) {
					Side = reversed ? (byte) 2 : (byte) 1;
					return;
				}
				if ( ( winding == 1 && IsAscending ) || ( winding == -1 && !IsAscending ) ) {
					Side = reversed ? (byte) 1 : (byte) 2;
					return;
				}
				Side = 0;
			}

			public void ExchangeSide( MonotoneEdge other ) {
				byte thisSide = Side;
				Side = other.Side;
				other.Side = thisSide;
			}

			public void FlipSide() {
				Side = (byte) ( 3 - Side );
			}

			public override string ToString() {
				string result = string.Format( "{0}-monotone(b->{1},t->{2},O-R:{3},topX:{4},Null PolyWindow:{5})",
					IsClipRegion ? "ClipOperationSource" : "Subject", Bottom, Top,
					Side == 0 ? "None" : Side == 1 ? "In" : "Out",
					CurrentX,
					Output == null ? "null" : Output.ToString() );
				return result;
			}

			/// <summary>Handles this active edge when the sweep reaches it.</summary>
			internal void Process( BaseClipper clipper, int index ) {
				TrackPathEnd( clipper );
				if ( Top.Y != clipper.sweepY ) {
					clipper.InsertActiveEdge( this );
				}
				else if ( NextInBound != null ) {
					PassSideToNext();
					if ( Owner.IsPolyline && Output != null )
						AddPoint( Top );
					clipper.InsertEdge( NextInBound, clipper.horizontalEdges.Count - 1 );
				}
				else if ( Owner.IsPolyline ) {
					CloseAtTop( clipper );
				}
				if ( IsClipRegion )
					clipper.clipBoundaryCrossed = true;
			}

			internal void TrackPathEnd( BaseClipper clipper ) {
				if ( !Owner.IsPolygon || Output == null )
					return;
				// A back end closes the open span; a front end opens a new one.
				if ( Output.IsBack )
					CloseSpan( clipper );
				else
					OpenSpan( clipper );
			}

			public void OpenSpan( BaseClipper clipper ) {
				clipper.openFrontEdge = this;
				clipper.openFrontEnd = Output;
				clipper.spanEdge = null;
				clipper.lastFrontEdge = this;
				clipper.lastFrontEnd = Output;
			}

			public void CloseSpan( BaseClipper clipper ) {
				if ( clipper.openFrontEdge != null ) {
					clipper.JoinAtSweep( clipper.openFrontEdge, clipper.openFrontEnd, this );
					clipper.lastFrontEdge = null;
					clipper.lastFrontEnd = null;
					clipper.openFrontEdge = null;
					clipper.spanEdge = null;
					return;
				}
				// With no front end open, the first back end at this x is kept for FinishGroup.
				if ( clipper.firstBackEdge == null ) {
					clipper.firstBackEdge = this;
					clipper.firstBackEnd = Output;
				}
			}

			public void PassSideToNext() {
				NextInBound.Side = Side;
			}

			/// <summary>Ends the output of a polyline edge at its top, joining it with the neighbouring edge's output.</summary>
			public void CloseAtTop( BaseClipper clipper ) {
				if ( Output == null )
					return;
				AddPoint( Top );
				MonotoneEdge neighbour = IsAscending ? NextInPolygon : PreviousInPolygon;
				if ( neighbour == null || neighbour.Output == null )
					return;
				if ( Output.Path != neighbour.Output.Path ) {
					if ( ( (PartialPolyline) neighbour.Output.Path ).ListNode != null ) {
						PartialPolyline path = (PartialPolyline) Output.Path;
						if ( path.ListNode != null ) {
							PartialPolyline neighbourPath = (PartialPolyline) neighbour.Output.Path;
							clipper.outputPolylines.Remove( neighbourPath.ListNode );
							neighbourPath.ListNode = null;
						}
					}
					clipper.JoinPolylinePaths( this, neighbour );
				}
				Output = null;
				neighbour.Output = null;
			}

			public bool IsDegenerate {
				get {
					return Bottom.X == Top.X && Bottom.Y == Top.Y;
				}
			}
		}
	}
}
