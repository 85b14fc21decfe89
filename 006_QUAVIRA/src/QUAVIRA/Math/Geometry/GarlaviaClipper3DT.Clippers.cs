/*
 * Clips polylines, and polygon edges alike, against a polygon region by sweeping a horizontal line
 * upwards through scanbeams, the y-values between which no edge starts or ends. Execute pops the
 * lowest pending y. For every y after the first it re-sorts the active edges at that height and
 * handles the crossings found in the band below. ProcessScanbeam then walks events left to right;
 * events that share an x form a group, and FinishGroup settles that group's windings and output
 * paths. The two active edge lists are swapped after each step. CapableClipper also passes
 * zero-length polyline edges and lets polylines that touch polygon edges enter or leave the
 * region.
 */
using System;
using System.Collections.Generic;

using QUAVIRA.Math.Geometry.GarlaviaClipping;

namespace QUAVIRA.Math.Geometry {
	partial class GarlaviaClipper3DT<T> {
		/// <summary>
		/// Sweep line state and routines of the GarlaviaClip clipping algorithm.
		/// </summary>
		internal class BaseClipper {
			/// <summary>
			/// Consulted whenever an edge may contribute, when a crossing is classified and when an
			/// output side is chosen; SetClipOperation replaces it between runs.
			/// </summary>
			public IGarlaviaClipOperation clipOperation;
			public PolygonFillMode fillMode;
			/// <summary>
			/// In NonZero mode this flag and the next are XORed into the inside tests and passed to
			/// SetSideNonZero; in EvenOdd mode the constructor turns them into a starting winding
			/// of 1 and clears them.
			/// </summary>
			public bool clipRegionReversed;
			public bool subjectRegionReversed;
			/// <summary>
			/// Reset by Execute and set whenever a subject edge ends up without output, so callers
			/// learn that part of the input was cut away.
			/// </summary>
			public bool isClipped;
			/// <summary>
			/// Winding assumed left of the leftmost edge at the start of every row: 0, or 1 for a
			/// reversed region under EvenOdd.
			/// </summary>
			public int clipWindingStart;
			public int subjectWindingStart;
			/// <summary>
			/// Index in activeEdges of the first edge processed at the current x.
			/// </summary>
			public int groupStartIndex;
			public int currentIndex;
			/// <summary>
			/// Position in nextActiveEdges where the current x-group begins, so FinishGroup only
			/// revisits edges placed at this x.
			/// </summary>
			private int groupStart;
			public double sweepX;
			public double sweepY;
			/// <summary>
			/// Head of the chain of bound starts still waiting, linked through BoundStart.Next in
			/// sorted order; only this head is ever queued.
			/// </summary>
			public BoundStart nextBoundStart;
			/// <summary>
			/// First edge of this x carrying a back path end met before any front end opened; it
			/// becomes the BoundJoiner target in FinishGroup.
			/// </summary>
			public MonotoneEdge firstBackEdge;
			/// <summary>
			/// Most recent edge whose front end was opened at this x; FinishGroup hands this end to
			/// any contributing edge left unpaired.
			/// </summary>
			public MonotoneEdge lastFrontEdge;
			public PathEnd firstBackEnd;
			public PathEnd lastFrontEnd;
			/// <summary>
			/// Front end still waiting for a back end; CloseSpan joins the two at the sweep point
			/// and clears this.
			/// </summary>
			public MonotoneEdge openFrontEdge;
			public MonotoneEdge spanEdge;
			public PathEnd openFrontEnd;
			/// <summary>
			/// Running windings while the sweep crosses the edges of one row from left to right;
			/// UpdateWinding changes them and SetSide reads them.
			/// </summary>
			protected int clipWinding;
			protected int subjectWinding;
			/// <summary>
			/// Previous polygon edge with a non-zero side, or null; IsVisible uses it to show a
			/// polyline edge lying on a contributing clip edge.
			/// </summary>
			public MonotoneEdge lastContributingEdge;
			/// <summary>
			/// Whether the edge before the current one lies inside the other region; UpdateOutput
			/// decides contribution from it.
			/// </summary>
			private bool previousInsideOther;
			/// <summary>
			/// Whether the edge last passed to UpdateWinding lies inside the other region: clip
			/// edges test the subject winding, subject edges the clip winding.
			/// </summary>
			private bool insideOther;
			/// <summary>
			/// True once the sweep has met a clip edge, or sits inside the clip region, at the
			/// current x; an isolated polyline point or zero-length edge is output only then.
			/// </summary>
			public bool clipBoundaryCrossed;
			/// <summary>
			/// Number of clip edges in horizontalEdges; a non-zero count also makes
			/// TouchesClipBoundary true.
			/// </summary>
			public int horizontalClipEdgeCount;
			public int horizontalPolylineEdgeCount;
			/// <summary>List of scanbeams that remain to be handled.</summary>
			public readonly ScanbeamList scanbeams = new ScanbeamList();
			/// <summary>Events of the current scanbeam.</summary>
			public readonly EventQueue events = new EventQueue();
			/// <summary>
			/// Ids start at 1 and grow by one per new output polygon.
			/// </summary>
			public int nextPolygonId = 1;
			public readonly List<PartialPath> finishedPaths = new List<PartialPath>();
			public readonly LinkedList<PartialPolyline> outputPolylines = new LinkedList<PartialPolyline>();
			/// <summary>
			/// Edges in their order at the bottom of the current scanbeam; the sweep rebuilds them
			/// into nextActiveEdges, and the two lists are then swapped so neither is reallocated.
			/// </summary>
			public List<MonotoneEdge> activeEdges = new List<MonotoneEdge>();
			public List<MonotoneEdge> nextActiveEdges = new List<MonotoneEdge>();
			/// <summary>
			/// Horizontal edges at the current sweep y; an edge stays here until sweepX reaches its
			/// Top.X.
			/// </summary>
			public readonly List<MonotoneEdge> horizontalEdges = new List<MonotoneEdge>();
			private List<Intersection> intersections = new List<Intersection>();
			/// <summary>
			/// Intersections whose y differ by at most 1e-6 count as level, so they are ordered
			/// along a shared edge or by index instead.
			/// </summary>
			private Intersection.IntersectionComparer intersectionComparer = new Intersection.IntersectionComparer( 1e-06 );
			/// <summary>
			/// Single instances reused for every scanbeam and group.
			/// </summary>
			private EdgeEvent edgeEvent = new EdgeEvent();
			private BoundConnector.BoundJoiner boundJoiner = new BoundConnector.BoundJoiner();
			private BoundConnector.PolygonStarter polygonStarter = new BoundConnector.PolygonStarter();

			/// <summary>
			/// Under EvenOdd, reversal becomes a starting parity: with reverseClipRegion,
			/// clipWinding starts at 1, so InsideClipRegion is true left of the first clip edge and
			/// turns false once that edge is crossed.
			/// </summary>
			public BaseClipper( IGarlaviaClipOperation clipOperation, PolygonFillMode fillMode, bool reverseClipRegion ) {
				this.clipOperation = clipOperation;
				this.fillMode = fillMode;
				clipRegionReversed = reverseClipRegion;
				subjectRegionReversed = clipOperation.SubjectRegionReversed;
				if ( PolygonFillMode.EvenOdd == fillMode ) {
					this.clipWindingStart = reverseClipRegion ? 1 : 0;
					this.clipRegionReversed = false;
					this.subjectWindingStart = this.subjectRegionReversed ? 1 : 0;
					this.subjectRegionReversed = false;
				}
			}

			/// <summary>
			/// Applies the constructor's rule again for the subject region only; the clip settings
			/// stay as they were.
			/// </summary>
			public void SetClipOperation( IGarlaviaClipOperation clipOperation ) {
				this.clipOperation = clipOperation;
				if ( PolygonFillMode.NonZero == fillMode ) {
					subjectRegionReversed = clipOperation.SubjectRegionReversed;
					return;
				}
				subjectWindingStart = clipOperation.SubjectRegionReversed ? 1 : 0;
				subjectRegionReversed = false;
			}

			/// <summary>Handles all scanbeams from the lowest to the highest.</summary>
			public void Execute() {
				// Nothing runs when no scanbeam was pushed. The first y has no active edges yet,
				// so it skips the crossing step.
				isClipped = false;
				double? y = scanbeams.Pop();
				if ( !y.HasValue )
					return;
				sweepY = y.Value;
				ProcessScanbeam();
				y = scanbeams.Pop();
				while ( y.HasValue ) {
					sweepY = y.Value;
					// Crossings must be settled, and the active edges re-sorted to their order at
					// the new y, before that row's edge ends and starts are swept.
					ProcessIntersections();
					ProcessScanbeam();
					y = scanbeams.Pop();
				}
			}

			/// <summary>Sweeps the bottom of the current scanbeam from left to right.</summary>
			protected virtual void ProcessScanbeam() {
				// Windings and span state restart from the left edge for every row.
				nextActiveEdges.Clear();
				groupStartIndex = 0;
				groupStart = 0;
				clipWinding = clipWindingStart;
				clipBoundaryCrossed = false;
				subjectWinding = subjectWindingStart;
				if ( activeEdges.Count > 0 ) {
					// One shared EdgeEvent stands for all active edges; each time it is processed
					// it re-queues itself with the next edge.
					edgeEvent.Set( activeEdges[ 0 ], 0 );
					events.Push( edgeEvent );
				}
				// The pending bound start joins this row only when its vertex lies on the sweep
				// line; QueueNext adds later ones.
				if ( nextBoundStart != null && nextBoundStart.Point.Y == sweepY )
					events.InsertNew( nextBoundStart );
				firstBackEdge = null;
				firstBackEnd = null;
				lastFrontEdge = null;
				lastFrontEnd = null;
				openFrontEdge = null;
				// Events pop in increasing x; at equal x, position events come first, then the
				// edge event, then bound starts.
				SweepEvent sweepEvent = events.Pop();
				sweepX = sweepEvent.X;
				while ( sweepEvent != null ) {
					// A change of x ends the group: it is settled, a new group starts after the
					// edges placed so far, and horizontals are moved up to the new x before the
					// event runs.
					if ( sweepEvent.X != sweepX ) {
						FinishGroup();
						groupStartIndex = currentIndex;
						groupStart = nextActiveEdges.Count;
						clipBoundaryCrossed = InsideClipRegion;
						sweepX = sweepEvent.X;
						AdvanceHorizontalEdges();
					}
					sweepEvent.Process( this );
					sweepEvent = events.Pop();
				}
				FinishGroup();
				// Swap so that the list built in this row becomes the active order; the old list
				// is cleared and reused next time.
				List<MonotoneEdge> edges = activeEdges;
				activeEdges = nextActiveEdges;
				nextActiveEdges = edges;
			}

			/// <summary>Moves the horizontal edges along to the current sweep x.</summary>
			internal virtual void AdvanceHorizontalEdges() {
				openFrontEdge = null;
				firstBackEdge = null;
				firstBackEnd = null;
				lastFrontEdge = null;
				lastFrontEnd = null;
				for ( int i = 0; i < horizontalEdges.Count; i++ ) {
					MonotoneEdge edge = horizontalEdges[ i ];
					edge.TrackPathEnd( this );
					if ( !( edge.Top.X <= sweepX ) )
						continue;
					MonotoneEdge nextEdge = edge.NextInBound;
					if ( nextEdge != null ) {
						// The successor takes over the side and starts at its own bottom x.
						edge.PassSideToNext();
						nextEdge.CurrentX = nextEdge.Bottom.X;
						// A horizontal successor takes the same slot and gets a stop event at its
						// end; a polyline with output records the corner point.
						if ( nextEdge.IsHorizontal ) {
							horizontalEdges[ i ] = nextEdge;
							if ( edge.Owner.IsPolyline && edge.Output != null )
								edge.AddPoint( edge.Top );
							events.TryInsert( new PositionEvent( nextEdge.Top.X ) );
							continue;
						}
						// A non-horizontal successor becomes active; removing the entry and
						// stepping i back keeps the loop from skipping the next horizontal.
						horizontalEdges.RemoveAt( i );
						i--;
						InsertActiveEdge( nextEdge );
						scanbeams.TryInsert( nextEdge.Top.Y );
						if ( edge.Owner.IsPolyline ) {
							horizontalPolylineEdgeCount--;
							if ( edge.Output != null )
								edge.AddPoint( edge.Top );
						}
						if ( !edge.IsClipRegion )
							continue;
						horizontalClipEdgeCount--;
						clipBoundaryCrossed = true;
						continue;
					}
					// No successor: the bound ends here and a polyline path is closed off at the
					// top vertex.
					horizontalEdges.RemoveAt( i );
					i--;
					if ( edge.Owner.IsPolyline ) {
						edge.CloseAtTop( this );
						horizontalPolylineEdgeCount--;
					}
					if ( !edge.IsClipRegion )
						continue;
					horizontalClipEdgeCount--;
					clipBoundaryCrossed = true;
				}
			}

			/// <summary>Updates windings and output of the edges that were added at the current sweep x.</summary>
			public void FinishGroup() {
				lastContributingEdge = null;
				insideOther = false;
				BoundConnector connector = null;
				if ( firstBackEdge != null ) {
					boundJoiner.Set( firstBackEdge, firstBackEnd );
					connector = boundJoiner;
				}
				int count = nextActiveEdges.Count;
				MonotoneEdge previousEdge = null;
				// Only edges placed at this x, from groupStart onwards, are revisited.
				if ( count > groupStart ) {
					int i = groupStart;
					previousEdge = nextActiveEdges[ i ];
					UpdateWinding( previousEdge );
					for ( i++; i < count; i++ ) {
						MonotoneEdge edge = nextActiveEdges[ i ];
						UpdateWinding( edge );
						ResolveCoincidentEdges( previousEdge, edge );
						UpdateOutput( previousEdge, ref connector );
						previousEdge = edge;
					}
				}
				// Horizontals are walked after the group's active edges, but their winding changes
				// are undone afterwards, so they do not shift the windings of edges further right.
				if ( horizontalEdges.Count > 0 ) {
					int savedClipWinding = clipWinding;
					int savedSubjectWinding = subjectWinding;
					int j = 0;
					if ( previousEdge == null ) {
						previousEdge = horizontalEdges[ j ];
						UpdateWinding( previousEdge );
					}
					else {
						MonotoneEdge edge = horizontalEdges[ j ];
						UpdateWinding( edge );
						ResolveCoincidentEdges( previousEdge, edge );
						UpdateOutput( previousEdge, ref connector );
						previousEdge = edge;
					}
					int horizontalCount = horizontalEdges.Count;
					for ( j++; j < horizontalCount; j++ ) {
						MonotoneEdge edge = horizontalEdges[ j ];
						UpdateWinding( edge );
						ResolveCoincidentEdges( previousEdge, edge );
						UpdateOutput( previousEdge, ref connector );
						previousEdge = edge;
					}
					// The last edge has no successor, so its inside state is copied over directly
					// before its output is decided.
					if ( previousEdge != null ) {
						previousInsideOther = insideOther;
						UpdateOutput( previousEdge, ref connector );
					}
					clipWinding = savedClipWinding;
					subjectWinding = savedSubjectWinding;
				}
				else if ( previousEdge != null ) {
					previousInsideOther = insideOther;
					UpdateOutput( previousEdge, ref connector );
				}
				// A connector still pending means an odd contributing edge, which links to the
				// last front end opened at this x.
				if ( connector == null || lastFrontEdge == null )
					return;
				// The back end found first and the last front end meet at the sweep point, joining
				// or closing their paths.
				if ( connector == boundJoiner ) {
					JoinSpan( firstBackEdge, firstBackEnd, lastFrontEdge, lastFrontEnd, firstBackEnd.Edge.GetPointAt( sweepX, sweepY ) );
					return;
				}
				BoundConnector.PolygonStarter starter = (BoundConnector.PolygonStarter) connector;
				// The unpaired edge takes over the open front end and records the sweep point
				// unless it is the edge that opened it.
				starter.Edge.Output = lastFrontEnd;
				if ( starter.Edge != lastFrontEdge )
					AddSweepPoint( starter.Edge );
			}

			/// <summary>Coincident polygon edges that cancel each other out do not contribute.</summary>
			private void ResolveCoincidentEdges( MonotoneEdge edge1, MonotoneEdge edge2 ) {
				if ( !edge2.IsCoincident || edge2.Side == 0 || edge1.Side == 0 )
					return;
				if ( !edge2.Owner.IsPolygon || !edge1.Owner.IsPolygon )
					return;
				if ( fillMode == PolygonFillMode.EvenOdd ) {
					if ( edge2.IsClipRegion != edge1.IsClipRegion && edge1.Side + edge2.Side != 3 )
						return;
					edge1.Side = 0;
					edge2.Side = 0;
					return;
				}
				if ( edge2.IsClipRegion != edge1.IsClipRegion ) {
					if ( edge1.Side + edge2.Side == 3 ) {
						edge1.Side = 0;
						edge2.Side = 0;
					}
					return;
				}
				if ( edge2.IsAscending == edge1.IsAscending )
					return;
				edge1.Side = 0;
				edge2.Side = 0;
			}

			/// <summary>
			/// Must run before UpdateWinding changes the winding, since the side comes from the
			/// winding left of the edge in the edge's own region.
			/// </summary>
			private void SetSide( MonotoneEdge edge ) {
				int winding;
				bool reversed;
				if ( edge.IsClipRegion ) {
					winding = clipWinding;
					reversed = clipRegionReversed;
				}
				else {
					winding = subjectWinding;
					reversed = subjectRegionReversed;
				}
				if ( fillMode == PolygonFillMode.EvenOdd )
					edge.SetSideEvenOdd( winding, reversed );
				else
					edge.SetSideNonZero( winding, reversed );
			}

			/// <summary>
			/// The edges are ordered so that the one not counterclockwise from the other goes left;
			/// the right edge is then inserted just after it. If the left edge is horizontal and
			/// lands at horizontal index 3, InsertBoundEdge returns -5, so the right edge gets
			/// start -4 and index 4.
			/// </summary>
			internal void AddLocalMinimum( LocalMinimum localMinimum ) {
				MonotoneEdge leftEdge = localMinimum.FirstEdge;
				MonotoneEdge rightEdge = localMinimum.SecondEdge;
				if ( leftEdge.IsCounterClockwiseFrom( rightEdge ) )
					MathUtil.Swap<MonotoneEdge>( ref leftEdge, ref rightEdge );
				int leftIndex = InsertBoundEdge( groupStart, leftEdge );
				InsertBoundEdge( leftIndex + 1, rightEdge );
				if ( !leftEdge.IsClipRegion )
					return;
				// Clip horizontals are counted for TouchesClipBoundary: two when the left edge is
				// horizontal, one when only the right is.
				if ( leftEdge.IsHorizontal ) {
					horizontalClipEdgeCount += 2;
					return;
				}
				if ( rightEdge.IsHorizontal )
					horizontalClipEdgeCount++;
			}

			internal void AddPolylineStart( PolylineStart polylineStart ) {
				MonotoneEdge firstEdge = polylineStart.FirstEdge;
				MonotoneEdge secondEdge = polylineStart.SecondEdge;
				if ( secondEdge != null && firstEdge.IsCounterClockwiseFrom( secondEdge ) )
					MathUtil.Swap<MonotoneEdge>( ref firstEdge, ref secondEdge );
				if ( firstEdge != null ) {
					// A polyline has no winding, so its sides come from direction: ascending edges
					// get 2, descending 1, and the second edge the opposite of the first.
					firstEdge.Side = firstEdge.IsAscending ? (byte) 2 : (byte) 1;
					int index = InsertPolylineEdge( groupStart, null, firstEdge );
					if ( index < 0 )
						horizontalPolylineEdgeCount++;
					if ( secondEdge == null )
						return;
					secondEdge.Side = (byte) ( 3 - firstEdge.Side );
					InsertPolylineEdge( index + 1, firstEdge, secondEdge );
					return;
				}
				// A polyline that is only one point produces a one-point output, and only where it
				// lies on the clip boundary.
				if ( TouchesClipBoundary ) {
					// A single point on the clip boundary.
					PartialPolyline polyline = new PartialPolyline( false );
					polyline.AddLast( polylineStart.Point );
					polyline.ListNode = outputPolylines.AddLast( polyline );
				}
			}

			private bool TouchesClipBoundary {
				get {
					return clipBoundaryCrossed || horizontalClipEdgeCount > 0;
				}
			}

			/// <summary>
			/// Returns int.MinValue when every edge of the bound is zero-length, otherwise the
			/// index from InsertBoundEdge.
			/// </summary>
			private int InsertPolylineEdge( int start, MonotoneEdge previousEdge, MonotoneEdge edge ) {
				edge = SkipDegenerateEdges( previousEdge, edge );
				int index = int.MinValue;
				if ( edge != null ) {
					index = InsertBoundEdge( start, edge );
					if ( index < 0 )
						horizontalPolylineEdgeCount++;
				}
				return index;
			}

			/// <summary>Skips zero length edges, outputting their points where the clip boundary is touched.</summary>
			private MonotoneEdge SkipDegenerateEdges( MonotoneEdge previousEdge, MonotoneEdge edge ) {
				// Each zero-length edge passes its side upwards and, where the clip boundary is
				// touched, adds its points to the previous edge's output or to a new polyline,
				// which stays closed if its owner is closed.
				while ( edge != null && edge.IsDegenerate ) {
					if ( edge.NextInBound != null )
						edge.NextInBound.Side = edge.Side;
					if ( TouchesClipBoundary ) {
						if ( edge.Output == null ) {
							if ( previousEdge != null && previousEdge.Output != null ) {
								edge.Output = previousEdge.Output;
							}
							else {
								PartialPolyline polyline = new PartialPolyline( edge.Owner.IsClosed );
								polyline.ListNode = outputPolylines.AddLast( polyline );
								PathEnd end;
								if ( !edge.IsAscending )
									end = new FrontPathEnd( polyline );
								else
									end = new BackPathEnd( polyline );
								edge.Output = end;
								edge.AddPoint( edge.Bottom );
							}
						}
						edge.AddPoint( edge.Top );
					}
					previousEdge = edge;
					edge = edge.NextInBound;
				}
				return edge;
			}

			/// <summary>Starts, continues or ends the output of the edge at the current sweep point.</summary>
			private void UpdateOutput( MonotoneEdge edge, ref BoundConnector connector ) {
				// Polygon edges get their output again in every row, through the connector; a
				// subject edge that does not contribute marks the result as clipped.
				if ( edge.Owner.IsPolygon ) {
					edge.Output = null;
					bool inside = previousInsideOther;
					bool contributing = edge.Side != 0 && ( fillMode == PolygonFillMode.NonZero
						? clipOperation.IsEdgeContributingFillModeNonZero( inside )
						: clipOperation.IsEdgeContributingFillModeEvenOdd( inside ) );
					if ( contributing ) {
						if ( connector == null ) {
							connector = polygonStarter;
							polygonStarter.Edge = edge;
						}
						else {
							if ( connector.Connect( this, edge, inside ) )
								AddSweepPoint( edge );
							connector = null;
						}
					}
					else if ( !edge.IsClipRegion ) {
						isClipped = true;
					}
					lastContributingEdge = edge.Side == 0 ? null : edge;
					return;
				}
				// A polyline edge that becomes visible either continues its lower neighbour's path
				// at a shared bottom vertex, using the opposite end if the directions differ, or
				// starts a new polyline at the sweep point.
				if ( edge.Output == null ) {
					if ( IsVisible( edge ) ) {
						PathEnd end;
						MonotoneEdge neighbour = edge.IsAscending ? edge.PreviousInPolygon : edge.NextInPolygon;
						if ( sweepX == edge.Bottom.X && sweepY == edge.Bottom.Y && neighbour != null && neighbour.Output != null ) {
							end = edge.IsAscending == neighbour.IsAscending ? neighbour.Output : neighbour.Output.CreateOpposite();
						}
						else {
							PartialPolyline polyline = new PartialPolyline( edge.Owner.IsClosed );
							polyline.AddLast( edge.GetPointAt( sweepX, sweepY ) );
							polyline.ListNode = outputPolylines.AddLast( polyline );
							if ( !edge.IsAscending )
								end = new FrontPathEnd( polyline );
							else
								end = new BackPathEnd( polyline );
							// A path begun away from the bottom vertex, or beside a neighbour of
							// the same direction, can no longer be closed.
							if ( edge.Bottom.X != sweepX || edge.Bottom.Y != sweepY || neighbour != null && neighbour.IsAscending == edge.IsAscending )
								polyline.IsClosed = false;
						}
						edge.Output = end;
					}
					else if ( !edge.IsClipRegion ) {
						isClipped = true;
					}
				}
				else if ( !IsVisible( edge ) ) {
					edge.AddPoint( edge.GetPointAt( sweepX, sweepY ) );
					( (PartialPolyline) edge.Output.Path ).IsClosed = false;
					edge.Output = null;
					if ( !edge.IsClipRegion )
						isClipped = true;
				}
				// Only coincident edges directly after a contributing clip edge keep that edge for
				// IsVisible.
				if ( !edge.IsCoincident )
					lastContributingEdge = null;
			}

			/// <summary>
			/// Visible when inside the clip region, or when lying on a clip edge that still
			/// contributes.
			/// </summary>
			private bool IsVisible( MonotoneEdge edge ) {
				if ( previousInsideOther )
					return true;
				return edge.IsCoincident && lastContributingEdge != null && lastContributingEdge.IsClipRegion && lastContributingEdge.Side != 0;
			}

			/// <summary>
			/// Inserts a starting edge. Horizontal edges go to the horizontal edge list and
			/// get an encoded negative index, others go to the next active edge list.
			/// </summary>
			private int InsertBoundEdge( int start, MonotoneEdge edge ) {
				edge.IsCoincident = false;
				if ( edge.IsHorizontal ) {
					int index;
					// A negative start comes from AddLocalMinimum and already gives the slot just
					// after the left edge.
					if ( start < 0 ) {
						index = -start;
						horizontalEdges.Insert( index, edge );
					}
					else {
						index = int.MinValue;
						bool inserted = false;
						for ( int i = 0; i < horizontalEdges.Count; i++ ) {
							MonotoneEdge other = horizontalEdges[ i ];
							if ( other.ResolveCoincidence( clipOperation, edge ) ) {
								inserted = true;
								horizontalEdges.Insert( i, edge );
								index = i;
								break;
							}
						}
						if ( !inserted ) {
							index = horizontalEdges.Count;
							horizontalEdges.Insert( index, edge );
						}
					}
					if ( edge.Owner.IsPolyline )
						horizontalPolylineEdgeCount++;
					// The sweep must stop at the far end of the horizontal so that
					// AdvanceHorizontalEdges can move it on.
					events.TryInsert( new PositionEvent( edge.Top.X ) );
					return -index - 2;
				}
				edge.CurrentX = edge.Bottom.X;
				bool edgeInserted = false;
				int position = -1;
				int count = nextActiveEdges.Count;
				// All edges placed here start at the sweep point, so the slope alone decides the
				// order.
				if ( start < 0 )
					start = 0;
				for ( int i = start; i < count; i++ ) {
					MonotoneEdge other = nextActiveEdges[ i ];
					if ( other.IsRightOfBySlope( clipOperation, edge ) ) {
						position = i;
						nextActiveEdges.Insert( position, edge );
						edgeInserted = true;
						break;
					}
				}
				if ( !edgeInserted ) {
					position = count;
					nextActiveEdges.Add( edge );
				}
				// The edge's top y becomes a scanbeam unless it already is one.
				scanbeams.TryInsert( edge.Top.Y );
				return position;
			}

			/// <summary>
			/// Under NonZero an ascending edge lowers the winding and a descending one raises it;
			/// OwnWinding stores the value left of the edge. Example: subject winding 0 and a
			/// descending subject edge give OwnWinding 0, then winding 1. Under EvenOdd the winding
			/// just toggles between 0 and 1. Polyline edges change no winding.
			/// </summary>
			private void UpdateWinding( MonotoneEdge edge ) {
				previousInsideOther = insideOther;
				if ( edge.IsClipRegion ) {
					insideOther = InsideSubjectRegion;
					SetSide( edge );
					if ( fillMode == PolygonFillMode.EvenOdd ) {
						clipWinding = 1 - clipWinding;
						return;
					}
					edge.OwnWinding = clipWinding;
					edge.OtherWinding = subjectWinding;
					if ( edge.IsAscending )
						clipWinding--;
					else
						clipWinding++;
					return;
				}
				insideOther = InsideClipRegion;
				if ( !edge.Owner.IsPolygon )
					return;
				SetSide( edge );
				if ( fillMode == PolygonFillMode.EvenOdd ) {
					subjectWinding = 1 - subjectWinding;
					return;
				}
				edge.OwnWinding = subjectWinding;
				edge.OtherWinding = clipWinding;
				if ( edge.IsAscending )
					subjectWinding--;
				else
					subjectWinding++;
			}

			private void ProcessIntersections() {
				FindIntersections();
				HandleIntersections();
			}

			/// <summary>
			/// Sorts the active edges at the top of the scanbeam and collects the
			/// crossings that happened within the scanbeam.
			/// </summary>
			private void FindIntersections() {
				nextActiveEdges.Clear();
				intersections.Clear();
				for ( int i = 0; i < activeEdges.Count; i++ ) {
					MonotoneEdge edge = activeEdges[ i ];
					edge.UpdateCurrentX( sweepY );
					bool inserted = false;
					for ( int j = nextActiveEdges.Count - 1; j >= 0; j-- ) {
						MonotoneEdge other = nextActiveEdges[ j ];
						if ( edge.IsRightOfAtBottom( other ) || edge.NextInPolygon == other || other.NextInPolygon == edge ) {
							nextActiveEdges.Insert( j + 1, edge );
							inserted = true;
							break;
						}
						if ( edge.Owner.IsPolygon || other.Owner.IsPolygon ) {
							double[] edgeParameters;
							double[] otherParameters;
							Segment2D edgeSegment = edge.GetSegment2D();
							Segment2D otherSegment = other.GetSegment2D();
							if ( Segment2D.GetIntersectionParameters( edgeSegment, otherSegment, out edgeParameters, out otherParameters ) ) {
								if ( edgeParameters.Length == 1 ) {
									double edgeParameter = edgeParameters[ 0 ];
									double otherParameter = otherParameters[ 0 ];
									if ( edgeParameter > 0d && edgeParameter < 1d && otherParameter > 0d && otherParameter < 1d ) {
										// The point is computed on the polyline edge when there is
										// one, so the polyline output gets its own z and tag.
										if ( other.Owner.IsPolyline ) {
											Point3DT<T> point = new Point3DT<T>(
												new Point3D( otherSegment.Start + otherParameter * otherSegment.GetDelta(), other.Bottom.Z + otherParameter * ( other.Top.Z - other.Bottom.Z ) ),
												other.Bottom.Tag.Interpolate( other.Top.Tag, otherParameter ) );
											intersections.Add( new Intersection( edge, other, i, j, point ) );
										}
										else {
											Point3DT<T> point = new Point3DT<T>(
												new Point3D( edgeSegment.Start + edgeParameter * edgeSegment.GetDelta(), edge.Bottom.Z + edgeParameter * ( edge.Top.Z - edge.Bottom.Z ) ),
												edge.Bottom.Tag.Interpolate( edge.Top.Tag, edgeParameter ) );
											intersections.Add( new Intersection( edge, other, i, j, point ) );
										}
									}
									else {
										HandleTouchingEdges( edge, other );
									}
								}
								else {
									HandleTouchingEdges( edge, other );
								}
							}
						}
					}
					// An edge that passed every other edge goes first.
					if ( !inserted )
						nextActiveEdges.Insert( 0, edge );
				}
				// Crossings are handled bottom to top, so that output ends are swapped in the
				// order the edges really cross.
				intersections.Sort( intersectionComparer );
				List<MonotoneEdge> edges = activeEdges;
				activeEdges = nextActiveEdges;
				nextActiveEdges = edges;
			}

			private void HandleIntersections() {
				if ( intersections.Count == 0 )
					return;
				foreach ( Intersection intersection in intersections ) {
					MonotoneEdge edge1 = intersection.Edge1;
					MonotoneEdge edge2 = intersection.Edge2;
					Point3DT<T> point = intersection.Point;
					if ( edge1.Owner.IsPolygon && edge2.Owner.IsPolygon ) {
						IntersectionType intersectionType;
						// Under NonZero, edges of one region always swap windings as a
						// left-and-right crossing; different regions with a non-contributing edge
						// only exchange windings.
						if ( fillMode == PolygonFillMode.NonZero ) {
							if ( edge1.IsClipRegion == edge2.IsClipRegion ) {
								intersectionType = IntersectionType.LeftAndRightIntersection;
							}
							else if ( edge1.Side == 0 || edge2.Side == 0 ) {
								intersectionType = IntersectionType.None;
								UpdateWindings( edge1, edge2 );
							}
							else {
								intersectionType = intersection.GetIntersectionType( clipOperation );
							}
						}
						else {
							intersectionType = intersection.GetIntersectionType( clipOperation );
						}
						switch ( intersectionType ) {
							case IntersectionType.LeftAndRightIntersection:
								// Both edges carry output: if edge1 held a back end the two paths
								// meet and a new polygon may start at the point; otherwise the
								// ends continue past the point on each other's edge.
								if ( edge2.Output != null && edge1.Output != null ) {
									if ( edge1.Output.IsBack ) {
										JoinAtPoint( edge2, edge2.Output, edge1, point );
										if ( fillMode == PolygonFillMode.EvenOdd ) {
											if ( edge1.IsClipRegion == edge2.IsClipRegion )
												edge1.ExchangeSide( edge2 );
											StartPolygonAt( edge1, edge2, point );
										}
										else {
											UpdateWindings( edge1, edge2 );
											if ( edge1.Side != 0 && clipOperation.IsEdgeContributingFillModeNonZero( edge1.IsInsideOther ^ ( edge1.IsClipRegion ? subjectRegionReversed : clipRegionReversed ) ) ) {
												StartPolygonAt( edge1, edge2, point );
											}
											else {
												edge1.Output = null;
												edge2.Output = null;
											}
										}
									}
									else if ( fillMode == PolygonFillMode.EvenOdd ) {
										edge1.Output.AddPointIfNew( point );
										edge2.Output.AddPointIfNew( point );
										edge1.ExchangePathEnd( edge2 );
										if ( edge1.IsClipRegion == edge2.IsClipRegion )
											edge1.ExchangeSide( edge2 );
									}
									else {
										UpdateWindings( edge1, edge2 );
										if ( edge1.Side != 0 && clipOperation.IsEdgeContributingFillModeNonZero( edge1.IsInsideOther ^ ( edge1.IsClipRegion ? subjectRegionReversed : clipRegionReversed ) ) ) {
											edge1.Output.AddPointIfNew( point );
											edge2.Output.AddPointIfNew( point );
											edge1.ExchangePathEnd( edge2 );
										}
										else {
											JoinAtPoint( edge2, edge2.Output, edge1, point );
										}
									}
								}
								else if ( edge1.Output == null && edge2.Output == null ) {
									if ( fillMode == PolygonFillMode.EvenOdd ) {
										if ( edge1.IsClipRegion == edge2.IsClipRegion )
											edge1.ExchangeSide( edge2 );
									}
									else {
										UpdateWindings( edge1, edge2 );
										bool inside;
										if ( edge1.Side != 0 && clipOperation.IsEdgeContributingFillModeNonZero( inside = edge1.IsInsideOther ^ ( edge1.IsClipRegion ? subjectRegionReversed : clipRegionReversed ) ) ) {
											PartialPolygon polygon = NewPolygon();
											AttachPathEnds( polygon, edge1, edge2, inside );
											edge2.AddPoint( point );
										}
									}
								}
								else {
									ContinueIntersection( edge1, edge2, point );
								}
								break;
							case IntersectionType.LocalMaximum:
								JoinAtPoint( edge2, edge2.Output, edge1, point );
								if ( fillMode == PolygonFillMode.NonZero )
									UpdateWindings( edge1, edge2 );
								break;
							case IntersectionType.LeftIntersection:
								edge1.Output.AddPointIfNew( point );
								edge1.ExchangePathEnd( edge2 );
								if ( fillMode == PolygonFillMode.NonZero )
									UpdateWindings( edge1, edge2 );
								break;
							case IntersectionType.RightIntersection:
								edge2.Output.AddPointIfNew( point );
								edge1.ExchangePathEnd( edge2 );
								if ( fillMode == PolygonFillMode.NonZero )
									UpdateWindings( edge1, edge2 );
								break;
							case IntersectionType.LocalMinimum:
								if ( fillMode == PolygonFillMode.NonZero )
									UpdateWindings( edge1, edge2 );
								StartLocalMinimumPolygon( edge1, edge2, point );
								break;
							default:
								break;
						}
					}
					else if ( edge1.Owner.IsPolyline ) {
						CrossPolyline( intersection, edge1, edge2, 2 );
					}
					else {
						CrossPolyline( intersection, edge2, edge1, 1 );
					}
					if ( !edge1.IsClipRegion && edge1.Output == null )
						isClipped = true;
					if ( !edge2.IsClipRegion && edge2.Output == null )
						isClipped = true;
				}
			}

			/// <summary>
			/// The operation's output side for the right edge sets the orientation: side 2 gives
			/// the right edge the back end and the left edge the front end.
			/// </summary>
			public void AttachPathEnds( PartialPolygon polygon, MonotoneEdge leftEdge, MonotoneEdge rightEdge, bool inside ) {
				if ( clipOperation.GetOutputPolygonSide( rightEdge.Side, inside ) == 2 ) {
					rightEdge.Output = new BackPathEnd( polygon );
					leftEdge.Output = new FrontPathEnd( polygon );
					return;
				}
				rightEdge.Output = new FrontPathEnd( polygon );
				leftEdge.Output = new BackPathEnd( polygon );
			}

			/// <summary>
			/// The point is added once; front and back share it as the first node of the new
			/// polygon.
			/// </summary>
			private void StartPolygonAt( MonotoneEdge leftEdge, MonotoneEdge rightEdge, Point3DT<T> point ) {
				PartialPolygon polygon = NewPolygon();
				leftEdge.Output = new FrontPathEnd( polygon );
				rightEdge.Output = new BackPathEnd( polygon );
				leftEdge.Output.AddPointIfNew( point );
			}

			/// <summary>A polyline edge crosses a polygon edge: the polyline enters or leaves the region.</summary>
			private void CrossPolyline( Intersection intersection, MonotoneEdge polylineEdge, MonotoneEdge polygonEdge, int enteringSide ) {
				// Non-contributing polygon edges neither start nor end polyline output.
				if ( polygonEdge.Side == 0 )
					return;
				if ( polygonEdge.Side == enteringSide ) {
					PartialPolyline polyline = new PartialPolyline( false );
					PathEnd end;
					if ( !polylineEdge.IsAscending )
						end = new FrontPathEnd( polyline );
					else
						end = new BackPathEnd( polyline );
					polylineEdge.Output = end;
					polyline.AddLast( intersection.Point );
					polyline.ListNode = outputPolylines.AddLast( polyline );
					return;
				}
				polylineEdge.AddPoint( intersection.Point );
				( (PartialPolyline) polylineEdge.Output.Path ).IsClosed = false;
				polylineEdge.Output = null;
			}

			/// <summary>
			/// Whether the point lies inside the other region is read from the current windings.
			/// </summary>
			public PartialPolygon StartLocalMinimumPolygon( MonotoneEdge leftEdge, MonotoneEdge rightEdge, Point3DT<T> point ) {
				PartialPolygon polygon = NewPolygon();
				polygon.AddLast( point );
				AttachPathEnds( polygon, leftEdge, rightEdge, leftEdge.IsClipRegion ? InsideSubjectRegion : InsideClipRegion );
				return polygon;
			}

			/// <summary>Appends the path of the second end to the path of the first end.</summary>
			public void MergePaths( MonotoneEdge edge1, PathEnd end1, MonotoneEdge edge2, PathEnd end2 ) {
				PartialPath path1 = end1.Path;
				PartialPath path2 = end2.Path;
				if ( end1.IsFront ) {
					path2.Last.Next = path1.First;
					path1.First = path2.First;
				}
				else {
					path1.Last.Next = path2.First;
					path1.Last = path2.Last;
				}
				path1.Count += path2.Count;
			}

			/// <summary>
			/// An ascending polyline edge writes through a back end, so path2 is appended;
			/// otherwise prepended. The result is open if either part was open.
			/// </summary>
			public void JoinPolylinePaths( MonotoneEdge edge1, MonotoneEdge edge2 ) {
				PartialPolyline path1 = (PartialPolyline) edge1.Output.Path;
				PartialPolyline path2 = (PartialPolyline) edge2.Output.Path;
				if ( edge1.IsAscending ) {
					path1.Last.Next = path2.First;
					path1.Last = path2.Last;
				}
				else {
					path2.Last.Next = path1.First;
					path1.First = path2.First;
				}
				path1.Count += path2.Count;
				if ( !path2.IsClosed )
					path1.IsClosed = false;
				RedirectOtherEdge( edge2, path2, edge1.Output );
			}

			/// <summary>
			/// The edge at the other end of the absorbed path must now write to the merged path;
			/// GetOtherEdge throws if the edge is at neither end.
			/// </summary>
			private static void RedirectOtherEdge( MonotoneEdge edge, PartialPath path, PathEnd end ) {
				MonotoneEdge otherEdge = path.GetOtherEdge( edge );
				if ( otherEdge != null )
					otherEdge.Output = end;
			}

			public void JoinAtSweep( MonotoneEdge edge1, PathEnd end1, MonotoneEdge edge2 ) {
				end1.AddPoint( end1.Edge.GetPointAt( sweepX, sweepY ) );
				JoinEnds( edge1, end1, edge2 );
			}

			/// <summary>
			/// The point is added only if neither path already ends there, so no duplicate vertex
			/// is made.
			/// </summary>
			public void JoinAtPoint( MonotoneEdge edge1, PathEnd end1, MonotoneEdge edge2, Point3DT<T> point ) {
				if ( !end1.EndsAt( point ) && !edge2.Output.EndsAt( point ) )
					end1.AddPoint( point );
				JoinEnds( edge1, end1, edge2 );
			}

			private void JoinEnds( MonotoneEdge edge1, PathEnd end1, MonotoneEdge edge2 ) {
				if ( end1 != null && edge2.Output != null ) {
					// Both ends on one path close a ring, which is finished; otherwise the paths
					// are merged. Both edges are detached either way.
					if ( end1.Path == edge2.Output.Path ) {
						AddFinishedPath( end1.Path );
					}
					else {
						PartialPath otherPath = edge2.Output.Path;
						MergePaths( edge1, end1, edge2, edge2.Output );
						RedirectOtherEdge( edge2, otherPath, end1 );
					}
				}
				edge1.Output = null;
				edge2.Output = null;
			}

			private void JoinSpan( MonotoneEdge edge1, PathEnd end1, MonotoneEdge edge2, PathEnd end2, Point3DT<T> point ) {
				if ( !end1.EndsAt( point ) && !end2.EndsAt( point ) )
					end1.AddPoint( point );
				if ( end1.Path == end2.Path ) {
					AddFinishedPath( end1.Path );
					return;
				}
				PartialPath otherPath = end2.Path;
				MergePaths( edge1, end1, edge2, end2 );
				RedirectOtherEdge( edge2, otherPath, end1 );
			}

			/// <summary>Inserts the next edge of a bound, horizontal edges into the horizontal edge list.</summary>
			internal int InsertEdge( MonotoneEdge edge, int start ) {
				if ( edge.IsHorizontal ) {
					bool inserted = false;
					for ( int i = start; i >= 0; i-- ) {
						MonotoneEdge other = horizontalEdges[ i ];
						if ( edge.ResolveCoincidence( clipOperation, other ) ) {
							inserted = true;
							horizontalEdges.Insert( i + 1, edge );
							break;
						}
					}
					if ( !inserted )
						horizontalEdges.Insert( 0, edge );
					if ( edge.Owner.IsPolyline )
						horizontalPolylineEdgeCount++;
					events.TryInsert( new PositionEvent( edge.Top.X ) );
					if ( edge.IsClipRegion )
						horizontalClipEdgeCount++;
					return -1;
				}
				edge.CurrentX = edge.Bottom.X;
				int index = InsertActiveEdge( edge );
				scanbeams.TryInsert( edge.Top.Y );
				return index;
			}

			/// <summary>
			/// Under EvenOdd the parity decides and the reversal is already in the starting
			/// winding.
			/// </summary>
			private bool InsideClipRegion {
				get {
					if ( fillMode == PolygonFillMode.NonZero )
						return ( clipWinding != 0 ) ^ clipRegionReversed;
					return ( clipWinding & 1 ) != 0;
				}
			}

			private bool InsideSubjectRegion {
				get {
					if ( fillMode == PolygonFillMode.NonZero )
						return ( subjectWinding != 0 ) ^ subjectRegionReversed;
					return ( subjectWinding & 1 ) != 0;
				}
			}

			/// <summary>
			/// Scans from the right and inserts after the first edge this one lies right of, by x
			/// and then slope; otherwise at index 0.
			/// </summary>
			internal int InsertActiveEdge( MonotoneEdge edge ) {
				edge.IsCoincident = false;
				bool inserted = false;
				int index = -1;
				for ( int i = nextActiveEdges.Count - 1; i >= 0; i-- ) {
					MonotoneEdge other = nextActiveEdges[ i ];
					if ( edge.IsRightOf( clipOperation, other ) ) {
						index = i + 1;
						nextActiveEdges.Insert( index, edge );
						inserted = true;
						break;
					}
				}
				if ( !inserted ) {
					index = 0;
					nextActiveEdges.Insert( 0, edge );
				}
				return index;
			}

			/// <summary>Edges that touch without crossing exchange their region state.</summary>
			protected virtual void HandleTouchingEdges( MonotoneEdge edge1, MonotoneEdge edge2 ) {
				edge1.Output = null;
				edge2.Output = null;
				if ( fillMode == PolygonFillMode.EvenOdd )
					FlipSidesOfSameRegion( edge1, edge2 );
				else
					UpdateWindings( edge1, edge2 );
			}

			/// <summary>
			/// Exactly one edge carries output here. If either edge had side 0 both before and
			/// after the winding update, the path stops; otherwise the point is recorded and the
			/// end moves to the other edge.
			/// </summary>
			private void ContinueIntersection( MonotoneEdge edge1, MonotoneEdge edge2, Point3DT<T> point ) {
				byte side1 = edge1.Side;
				byte side2 = edge2.Side;
				UpdateWindings( edge1, edge2 );
				if ( side1 == 0 && edge1.Side == 0 )
					return;
				if ( side2 == 0 && edge2.Side == 0 )
					return;
				if ( edge1.Output != null )
					edge1.Output.AddPointIfNew( point );
				else
					edge2.Output.AddPointIfNew( point );
				edge1.ExchangePathEnd( edge2 );
			}

			/// <summary>
			/// Edge1 now lies left of edge2, so it takes the winding that was left of edge2, and
			/// edge2 adds edge1's step. Example: edge2.OwnWinding 1 and a descending edge1 give
			/// edge1 1 and edge2 2, with sides set again. Different regions only exchange
			/// OtherWinding.
			/// </summary>
			private void UpdateWindings( MonotoneEdge edge1, MonotoneEdge edge2 ) {
				if ( edge1.IsClipRegion != edge2.IsClipRegion ) {
					edge1.OtherWinding = edge2.OwnWinding;
					edge2.OtherWinding = edge1.OwnWinding;
					if ( edge1.IsAscending )
						edge2.OtherWinding--;
					else
						edge2.OtherWinding++;
					return;
				}
				bool reversed = edge1.IsClipRegion ? clipRegionReversed : subjectRegionReversed;
				edge1.OwnWinding = edge2.OwnWinding;
				edge1.SetSideNonZero( edge1.OwnWinding, reversed );
				edge2.OwnWinding = edge1.OwnWinding;
				if ( edge1.IsAscending )
					edge2.OwnWinding--;
				else
					edge2.OwnWinding++;
				edge2.SetSideNonZero( edge2.OwnWinding, reversed );
			}

			private void FlipSidesOfSameRegion( MonotoneEdge edge1, MonotoneEdge edge2 ) {
				if ( IsSameRegion( edge1, edge2 ) ) {
					edge1.FlipSide();
					edge2.FlipSide();
				}
			}

			public bool IsSameRegion( MonotoneEdge edge1, MonotoneEdge edge2 ) {
				return edge1.IsClipRegion == edge2.IsClipRegion;
			}

			internal PartialPolygon NewPolygon() {
				return new PartialPolygon() { Id = nextPolygonId++ };
			}

			internal void AddFinishedPath( PartialPath path ) {
				finishedPaths.Add( path );
			}

			/// <summary>
			/// Adds the point of the edge at the current sweep position, with z and tag
			/// interpolated.
			/// </summary>
			internal void AddSweepPoint( MonotoneEdge edge ) {
				edge.AddPoint( edge.GetPointAt( sweepX, sweepY ) );
			}

			internal void AddPoint( MonotoneEdge edge, Point3DT<T> point ) {
				edge.AddPoint( point );
			}
		}

		/// <summary>
		/// Clipper that also takes zero length polyline edges and polylines touching
		/// polygon edges into account.
		/// </summary>
		internal class CapableClipper : BaseClipper {
			public CapableClipper( IGarlaviaClipOperation clipOperation, PolygonFillMode fillMode, bool reverseClipRegion ) :
				base( clipOperation, fillMode, reverseClipRegion ) {
			}

			/// <summary>
			/// Before the base sweep, a polyline edge ending at this y is replaced by its
			/// zero-length successors one after another. Where it has output, each zero-length edge
			/// takes over that output and side, and its point is recorded, so repeated vertices
			/// still reach the output.
			/// </summary>
			protected override void ProcessScanbeam() {
				int count = activeEdges.Count;
				for ( int i = 0; i < count; i++ ) {
					MonotoneEdge edge = activeEdges[ i ];
					if ( !edge.Owner.IsPolyline || edge.Top.Y != sweepY )
						continue;
					MonotoneEdge nextEdge = edge.NextInBound;
					bool hasOutput = edge.Output != null;
					while ( nextEdge != null && nextEdge.IsDegenerate ) {
						if ( hasOutput ) {
							edge.AddPoint( nextEdge.Bottom );
							nextEdge.Side = edge.Side;
							nextEdge.Output = edge.Output;
							nextEdge.CurrentX = nextEdge.Bottom.X;
						}
						activeEdges[ i ] = nextEdge;
						nextEdge = nextEdge.NextInBound;
					}
				}
				base.ProcessScanbeam();
			}

			/// <summary>
			/// The same replacement for polyline horizontals whose end the sweep has reached.
			/// </summary>
			internal override void AdvanceHorizontalEdges() {
				for ( int i = 0; i < horizontalEdges.Count; i++ ) {
					MonotoneEdge edge = horizontalEdges[ i ];
					if ( !edge.Owner.IsPolyline || !( edge.Top.X <= sweepX ) )
						continue;
					MonotoneEdge nextEdge = edge.NextInBound;
					bool hasOutput = edge.Output != null;
					while ( nextEdge != null && nextEdge.IsDegenerate ) {
						if ( hasOutput ) {
							edge.AddPoint( nextEdge.Bottom );
							nextEdge.Side = edge.Side;
							nextEdge.Output = edge.Output;
							nextEdge.CurrentX = nextEdge.Bottom.X;
						}
						horizontalEdges[ i ] = nextEdge;
						nextEdge = nextEdge.NextInBound;
					}
				}
				base.AdvanceHorizontalEdges();
			}

			protected override void HandleTouchingEdges( MonotoneEdge edge1, MonotoneEdge edge2 ) {
				if ( edge1.Owner.IsPolygon && edge2.Owner.IsPolygon ) {
					base.HandleTouchingEdges( edge1, edge2 );
					return;
				}
				HandlePolylineTouching( edge1, edge2 );
			}

			/// <summary>
			/// Two polylines touching each other make no output change; the entering side follows
			/// the rule used in CrossPolyline.
			/// </summary>
			private void HandlePolylineTouching( MonotoneEdge edge1, MonotoneEdge edge2 ) {
				if ( !edge1.Owner.IsPolygon && !edge2.Owner.IsPolygon )
					return;
				if ( edge1.Owner.IsPolygon )
					TogglePolylineOutput( edge2, edge1, 1 );
				else
					TogglePolylineOutput( edge1, edge2, 2 );
			}

			/// <summary>
			/// Entering starts an open polyline at the sweep point; leaving ends the current output
			/// there and marks the path open.
			/// </summary>
			private void TogglePolylineOutput( MonotoneEdge polylineEdge, MonotoneEdge polygonEdge, byte enteringSide ) {
				if ( polygonEdge.Side == 0 )
					return;
				if ( polygonEdge.Side == enteringSide ) {
					PartialPolyline polyline = new PartialPolyline( false );
					PathEnd end;
					if ( !polylineEdge.IsAscending )
						end = new FrontPathEnd( polyline );
					else
						end = new BackPathEnd( polyline );
					polylineEdge.Output = end;
					polylineEdge.AddPoint( polylineEdge.GetPointAt( sweepX, sweepY ) );
					polyline.ListNode = outputPolylines.AddLast( polyline );
					return;
				}
				if ( polylineEdge.Output == null )
					return;
				polylineEdge.AddPoint( polylineEdge.GetPointAt( sweepX, sweepY ) );
				( (PartialPolyline) polylineEdge.Output.Path ).IsClosed = false;
				polylineEdge.Output = null;
			}
		}
	}
}
