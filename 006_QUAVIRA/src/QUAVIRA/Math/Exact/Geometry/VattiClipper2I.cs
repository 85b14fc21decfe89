/*
 * Clips sets of integer polygons with a Vatti-style scan-line sweep, tagging clip polygons as kind
 * 1 and subject polygons as kind 2. Each polygon is cut into bottom-to-top Edge objects, chained
 * through NextEdge into bounds that rise from each local minimum, and each minimum becomes a
 * SweepVertex. The vertices are sorted by Y and linked so the event queue holds one
 * LocalMinimaEvent per scan line; that event adds all minima on its line and queues the next
 * line's. The Sweep keeps active edges sorted by X at the current scan line, and EdgeUpdateEvents
 * advance or drop an edge when the sweep reaches its top. Output is gathered as OutPath point
 * lists shared by the active edges that bound them, and two paths are joined when they meet.
 */
using System;
using System.Collections.Generic;
using QUAVIRA.Collections.Generic;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Math.Exact.Geometry
{
	/// <summary>
	/// This is a clipper algorithm based on the paper <a
	/// href="http://en.wikipedia.org/wiki/Vatti_clipping_algorithm">A generic solution to
	/// polygon clipping</a> by Vatti.
	/// </summary>
	public class VattiClipper2I
	{
		/// <summary>
		/// Builds edges for the clip polygons (kind 1), then the subject polygons (kind 2), sorts
		/// the local minima by Y, links them and seeds a new Sweep's queue with the head. Empty
		/// input, or polygons with no minimum, leaves the queue empty.
		/// </summary>
		public static void Clip(
			IList<Polygon2I> clip,
			IList<Polygon2I> subject,
			PolygonFillMode fillMode)
		{
			#region // Convert clip and subject polygons to sweep vertices

			List<SweepVertex> vertices = new List<SweepVertex>();

			foreach (Polygon2I polygon in clip)
				AddPolygonEdges(polygon, 1, vertices);

			foreach (Polygon2I polygon in subject)
				AddPolygonEdges(polygon, 2, vertices);

			#endregion

			// Sorting by Y puts minima that share a scan line next to each other.
			// LocalMinimaEvent relies on this.
			vertices.Sort();

			#region // Link the vertices together

			SweepVertex headVertex = null;
			// A single vertex is the head by itself, so every minimum is queued.
			if (vertices.Count > 0)
			{
				// Walks backwards so each vertex's Next is its sorted successor; the last keeps
				// Next null, which ends LocalMinimaEvent's scan.
				int i = vertices.Count - 2;
				SweepVertex nextVertex = vertices[vertices.Count - 1];
				for (; i >= 0; i--)
				{
					SweepVertex node = vertices[i];
					node.Next = nextVertex;
					nextVertex = node;
				}
				headVertex = nextVertex;
			}

			#endregion

			Sweep sweep = new Sweep();
			if (headVertex != null)
				sweep.EventQueue.EnqueueLocalMinima(headVertex);
		}

		/// <summary>
		/// Turns one closed polygon into Edges and records its local minima. Links always run
		/// upward: on a rising stretch the lower edge points to the next one, and on a falling
		/// stretch the later, lower edge points back to the earlier one. A horizontal segment takes
		/// the direction before it, and consecutive horizontals merge. The segment from the last
		/// point to p0 is built first and connected last, so the loop treats it as the edge before
		/// p0.
		/// </summary>
		internal static void AddPolygonEdges(Polygon2I polygon, byte kind, List<SweepVertex> vertices)
		{
			// An empty polygon adds nothing; the reads of polygon[0] below need at least one
			// point.
			if (polygon.Count == 0)
				return;

			Point2I previous = polygon[polygon.Count - 1];
			Point2I current = polygon[0];

			Edge firstEdge = new Edge(previous.X, previous.Y, current.X, current.Y) { PolygonKind = kind };
			Edge lastEdge = firstEdge;

			int direction = System.Math.Sign(current.Y - previous.Y);
			bool horizontal = false;

			#region // Determine the direction of the segment [p_n-1, p_0]

			// A horizontal closing segment inherits the direction leading into it, found by
			// scanning back for a point at a different Y than p0. Example:
			// (0,0),(4,3),(6,0),(2,0): p2 shares Y 0, then p1 gives sign(0-3) = -1, falling. If no
			// such point exists, direction stays 0.
			if (direction == 0)
			{
				horizontal = true;
				for (int k = polygon.Count - 2; k > 0; k--)
				{
					direction = System.Math.Sign(current.Y - polygon[k].Y);
					if (direction != 0)
						break;
				}
			}

			#endregion

			// The bottom end is p0 when falling into p0, otherwise p_n-1.
			firstEdge.BottomX = direction < 0 ? current.X : previous.X;

			for (int index = 1; index < polygon.Count; index++)
			{
				Point2I next = polygon[index];
				Edge edge = new Edge(current.X, current.Y, next.X, next.Y) { PolygonKind = kind };
				int nextDirection = System.Math.Sign(next.Y - current.Y);
				bool nextHorizontal = false;

				// A horizontal continues the previous direction, so it can never itself start a
				// minimum or a maximum.
				if (nextDirection == 0)
				{
					nextHorizontal = true;
					nextDirection = direction;
					// Two horizontals in a row merge: the earlier edge absorbs this one's DeltaX
					// and stays lastEdge, and the new Edge is dropped.
					if (horizontal)
					{
						lastEdge.AddDelta(edge);
						edge = lastEdge;
					}
					else if (nextDirection > 0)
					{
						// Rising: the earlier edge links up to this one, whose bottom is where it
						// starts.
						lastEdge.NextEdge = edge;
						edge.BottomX = current.X;
					}
					else
					{
						// Falling: this edge is lower, so it links up to the previous one, and its
						// bottom is its far point.
						edge.NextEdge = lastEdge;
						edge.BottomX = next.X;
					}
				}
				else if (nextDirection == direction)
				{
					if (nextDirection > 0)
					{
						lastEdge.NextEdge = edge;
						edge.BottomX = current.X;
					}
					else
					{
						edge.NextEdge = lastEdge;
						edge.BottomX = next.X;
					}
				}
				else if (nextDirection > 0 && direction < 0)
				{
					// Falling then rising at current: a local minimum, where two bounds start.
					AddLocalMinimum(current, vertices, lastEdge, edge);
				}
				else if (nextDirection < 0 && direction > 0)
				{
					// Rising then falling: a local maximum. Neither edge links to the other, so
					// both bounds end at this peak.
					edge.BottomX = next.X;
				}

				direction = nextDirection;
				horizontal = nextHorizontal;
				current = next;
				lastEdge = edge;
			}

			#region // Close the polygon with the segment [p_n-1, p_0]

			// Connects the last point back to p0 through firstEdge, with the loop's cases. A
			// maximum here needs no work, because firstEdge's bottom was already set from the
			// direction.
			Point2I first = polygon[0];
			Edge closingEdge = firstEdge;
			int closingDirection = System.Math.Sign(first.Y - current.Y);

			if (closingDirection == 0)
			{
				closingDirection = direction;
				if (horizontal)
				{
					lastEdge.AddDelta(closingEdge);
				}
				else if (closingDirection > 0)
				{
					lastEdge.NextEdge = closingEdge;
					closingEdge.BottomX = current.X;
				}
				else
				{
					closingEdge.NextEdge = lastEdge;
					closingEdge.BottomX = first.X;
				}
			}
			else if (closingDirection == direction)
			{
				if (closingDirection > 0)
				{
					lastEdge.NextEdge = closingEdge;
					closingEdge.BottomX = current.X;
				}
				else
				{
					closingEdge.NextEdge = lastEdge;
					closingEdge.BottomX = first.X;
				}
			}
			else if (closingDirection > 0 && direction < 0)
			{
				AddLocalMinimum(current, vertices, lastEdge, closingEdge);
			}

			#endregion
		}

		/// <summary>
		/// Records a minimum at point with its bounds ordered left and right: incoming is left when
		/// CompareAngles on the two upward deltas is positive. Only incoming can be horizontal
		/// here, since both callers pass a strictly rising outgoing edge.
		/// </summary>
		private static void AddLocalMinimum(
			Point2I point, List<SweepVertex> vertices,
			Edge incoming, Edge outgoing)
		{
			SweepVertex vertex = new SweepVertex() { Key = point.Y };
			vertices.Add(vertex);

			Edge left;
			Edge right;
			if (Vector2I.CompareAngles(
				new Vector2I(incoming.DeltaX, incoming.DeltaY),
				new Vector2I(outgoing.DeltaX, outgoing.DeltaY)) > 0)
			{
				left = incoming;
				right = outgoing;
			}
			else
			{
				left = outgoing;
				right = incoming;
			}

			// A horizontal left edge moves onto the right bound. The left bound starts at the edge
			// linked above it, and the horizontal, reversed so BottomX names its other end, goes
			// in front of the right edge.
			if (left.DeltaY == 0)
			{
				vertex.LeftEdge = left.NextEdge;
				left.NextEdge = right;
				left.Reverse();
				vertex.RightEdge = left;
			}
			else
			{
				vertex.LeftEdge = left;
				vertex.RightEdge = right;
			}

			outgoing.BottomX = point.X;
		}

		/// <summary>
		/// A local minimum: Key is its Y, LeftEdge and RightEdge start its two bounds, and Next
		/// links the minima in sorted order.
		/// </summary>
		internal class SweepVertex : IComparable<SweepVertex>
		{
			private int key;
			private Edge leftEdge;
			private Edge rightEdge;
			private SweepVertex next;

			public int Key
			{
				get { return key; }
				set { key = value; }
			}

			public Edge LeftEdge
			{
				get { return leftEdge; }
				set { leftEdge = value; }
			}

			public Edge RightEdge
			{
				get { return rightEdge; }
				set { rightEdge = value; }
			}

			public SweepVertex Next
			{
				get { return next; }
				set { next = value; }
			}

			public int CompareTo(SweepVertex other)
			{
				// Ascending by Key, for List.Sort.
				return key - other.key;
			}
		}

		/// <summary>
		/// Pending events in a red-black tree in SweepEvent order; PopNext takes the leftmost,
		/// smallest node.
		/// </summary>
		internal class EventQueue : RedBlackTree<SweepEvent>
		{
			public void EnqueueLocalMinima(SweepVertex vertex)
			{
				// One event stands for all vertices that share this vertex's Key; it adds them.
				Add(new LocalMinimaEvent(vertex));
			}

			public SweepEvent PopNext()
			{
				// An empty queue yields null, which ends Sweep.Run.
				if (Count == 0)
					return null;

				Node closestNode = Root.GetLeftMost();
				Remove(closestNode);
				return closestNode.Value;
			}
		}

		/// <summary>
		/// Events sort by Order, the scan line Y, then by Kind, so on one line an EdgeUpdateEvent
		/// (Kind 0) runs before a LocalMinimaEvent (Kind 1). Equal Order and Kind compare as equal.
		/// </summary>
		internal abstract class SweepEvent : IComparable<SweepEvent>
		{
			private int order;

			public abstract int Kind { get; }

			protected SweepEvent(int order)
			{
				this.order = order;
			}

			public int Order
			{
				get { return order; }
				set { order = value; }
			}

			public int CompareTo(SweepEvent other)
			{
				if (order < other.order)
					return -1;
				if (order > other.order)
					return 1;

				if (Kind < other.Kind)
					return -1;
				if (Kind > other.Kind)
					return 1;

				return 0;
			}

			public virtual void Execute(EventQueue queue, Sweep sweep)
			{
			}
		}

		internal class LocalMinimaEvent : SweepEvent
		{
			private SweepVertex bound;

			public LocalMinimaEvent(SweepVertex bound) : base(bound.Key)
			{
				this.bound = bound;
			}

			public SweepVertex Bound
			{
				get { return bound; }
				set { bound = value; }
			}

			public override int Kind
			{
				get { return 1; }
			}

			/// <summary>
			/// Adds the edge pairs of this vertex and of every following vertex with the same Key,
			/// then queues the first vertex on a higher line, so each event consumes one scan line
			/// of minima. It then walks the active edges left to right, toggling an inside flag per
			/// polygon kind, so each edge learns whether its own polygon and the other polygon
			/// cover its left side.
			/// </summary>
			public override void Execute(EventQueue queue, Sweep sweep)
			{
				sweep.AddEdgePair(bound);

				SweepVertex current = bound;
				while (current.Next != null)
				{
					if (current.Key == current.Next.Key)
					{
						current = current.Next;
						sweep.AddEdgePair(current);
					}
					else
					{
						sweep.EventQueue.EnqueueLocalMinima(current.Next);
						break;
					}
				}

				bool insideClip = false;
				bool insideSubject = false;
				OutPath builder = null;
				for (int index = 0; index < sweep.ActiveEdges.Count; index++)
				{
					ActiveEdge node = sweep.ActiveEdges[index];

					if (node.Edge.PolygonKind == 1)
					{
						// For a clip edge its own flag is insideClip; the subject branch swaps the
						// two flags.
						MarkTwoPositions(node, insideClip, insideSubject, ref builder);
						insideClip = !insideClip;
					}
					else
					{
						MarkTwoPositions(node, insideSubject, insideClip, ref builder);
						insideSubject = !insideSubject;
					}
				}
			}

			/// <summary>
			/// On first visit an edge gets FillState 2 if its own polygon was inside to its left,
			/// so it ends that span, else 1. Where the other polygon is inside, the edge bounds the
			/// overlap: the first such edge starts an OutPath on this scan line, and the next adds
			/// its point and closes the pair, with builder carried by ref. Edges already visited
			/// use their X interpolated at this Y instead of BottomX.
			/// </summary>
			private void MarkTwoPositions(ActiveEdge node, bool fillLeft, bool otherInside, ref OutPath builder)
			{
				if (node.Edge.FillState == 0)
				{
					// Start it.
					node.Edge.FillState = (fillLeft ? (byte)2 : (byte)1);
					if (otherInside)
					{
						// Open polygon

						if (builder == null)
						{
							builder = new OutPath();
							builder.AddFirst(new Point2I(node.Edge.BottomX, bound.Key));
							node.Output = builder;
						}
						else
						{
							// Close polygon

							if (node.Edge.BottomX != builder.First.Value.X)
								builder.AddLast(new Point2I(node.Edge.BottomX, bound.Key));
							node.Output = builder;
							builder = null;
						}
					}
				}
				else
				{
					// End it.
					if (otherInside)
					{
						// Math.Round rounds half to even, so 4.5 gives 4 and 5.5 gives 6.
						int x = (int)System.Math.Round(node.Edge.GetXAt(bound.Key));
						if (builder == null)
						{
							builder = new OutPath();
							builder.AddFirst(new Point2I(x, bound.Key));
							node.Output = builder;
						}
						else
						{
							// A point at the path's first X is not added again, so a pair meeting
							// at one X gives a one-point path.
							if (x != builder.First.Value.X)
								builder.AddLast(new Point2I(x, bound.Key));
							node.Output = builder;
							builder = null;
						}
					}
				}
			}
		}

		/// <summary>
		/// Fires at the top Y of an active edge's current segment, to advance the edge along its
		/// bound or drop it.
		/// </summary>
		internal class EdgeUpdateEvent : SweepEvent
		{
			private ActiveEdge edge;

			public EdgeUpdateEvent(ActiveEdge edge) : base(edge.Edge.TopY)
			{
				this.edge = edge;
			}

			public ActiveEdge Edge
			{
				get { return edge; }
				set { edge = value; }
			}

			public override int Kind
			{
				get { return 0; }
			}

			public override void Execute(EventQueue queue, Sweep sweep)
			{
				sweep.RemoveEdge(edge);
			}
		}

		/// <summary>
		/// Holds the active edges sorted by X at currentY, the event queue, and the comparer whose
		/// SweepY must be set before each search.
		/// </summary>
		internal class Sweep
		{
			private int currentY;
			private int nextY;

			public EventQueue EventQueue
			{
				get { return eventQueue; }
				set { eventQueue = value; }
			}

			public int CurrentY
			{
				get { return currentY; }
				set { currentY = value; }
			}

			public int NextY
			{
				get { return nextY; }
				set { nextY = value; }
			}

			public List<ActiveEdge> ActiveEdges
			{
				get { return activeEdges; }
			}

			/// <summary>
			/// Runs the events in queue order, setting CurrentY to each one's Order.
			/// </summary>
			public void Run()
			{
				SweepEvent current = eventQueue.PopNext();
				while (current != null)
				{
					// The next event is popped after this one runs, so events this one adds below
					// those already queued run first. The NextY lookahead is left unchanged when the
					// queue is empty.
					currentY = current.Order;

					current.Execute(eventQueue, this);

					SweepEvent next = eventQueue.PopNext();
					if (next != null)
						nextY = next.Order;

					// Prepare for next event.
					current = next;

					// Evaluate runs only when the next event lies on another Y or none is left, so
					// it sees every edge added on this line.
					if (current == null || currentY != current.Order)
						Evaluate();
				}
			}

			/// <summary>
			/// Inserts a minimum's two bounds at their sorted X positions and queues an update for
			/// each at its top. SweepY is set first so the binary search compares X on this line;
			/// when an equal entry is found, the new edge is inserted at its index.
			/// </summary>
			public void AddEdgePair(SweepVertex vertex)
			{
				comparer.SweepY = currentY;

				ActiveEdge leftActive = new ActiveEdge() { Edge = vertex.LeftEdge, CurrentX = vertex.LeftEdge.BottomX };
				int index = activeEdges.BinarySearch(leftActive, comparer);
				if (index < 0)
					index = ~index;
				activeEdges.Insert(index, leftActive);

				Edge rightEdge = vertex.RightEdge;
				// Horizontals on the right bound are skipped to its first sloped edge; if there is
				// none, only the left edge is added.
				while (rightEdge != null && rightEdge.DeltaY == 0)
					rightEdge = rightEdge.NextEdge;

				ActiveEdge rightActive = null;
				if (rightEdge != null)
				{
					rightActive = new ActiveEdge() { Edge = rightEdge, CurrentX = rightEdge.BottomX };
					index = activeEdges.BinarySearch(rightActive, comparer);
					if (index < 0)
						index = ~index;
					activeEdges.Insert(index, rightActive);
				}

				eventQueue.Add(new EdgeUpdateEvent(leftActive));

				if (rightActive != null)
					eventQueue.Add(new EdgeUpdateEvent(rightActive));
			}

			public void RemoveEdge(ActiveEdge active)
			{
				// When a chain ends, its active edge is dropped. Otherwise the edge moves on to
				// its first sloped successor and is queued again at that successor's top.
				if (active.Edge.NextEdge == null)
				{
					activeEdges.Remove(active);
					return;
				}

				Edge next = active.Edge.NextEdge;
				while (next != null && next.DeltaY == 0)
					next = next.NextEdge;

				if (next == null)
				{
					activeEdges.Remove(active);
					return;
				}

				active.Edge = next;
				active.CurrentX = next.BottomX;
				eventQueue.Add(new EdgeUpdateEvent(active));
			}

			/// <summary>
			/// Pairs the active edges whose segment starts on this line: a FillState 1 edge and the
			/// next FillState 2 edge get a shared OutPath at the right edge's X. For a horizontal,
			/// Min(X, X + DeltaX) is its leftmost end, e.g. CurrentX 7 with DeltaX -5 gives 2.
			/// </summary>
			private void Evaluate()
			{
				ActiveEdge left = null;
				for (int index = 0; index < activeEdges.Count; index++)
				{
					ActiveEdge node = activeEdges[index];

					// TopY - DeltaY is the segment's bottom row.
					if (node.Edge.TopY - node.Edge.DeltaY != currentY)
						continue;

					if (left == null)
					{
						if (node.Edge.FillState == 1)
							left = node;
					}
					else if (node.Edge.FillState == 2)
					{
						int leftX = left.CurrentX;
						if (left.Edge.DeltaY == 0)
							leftX = System.Math.Min(leftX, leftX + left.Edge.DeltaX);

						int rightX = node.CurrentX;
						if (node.Edge.DeltaY == 0)
							rightX = System.Math.Min(rightX, rightX + node.Edge.DeltaX);

						CreateOutPath(left, node, new Point2I(rightX, currentY));
						left = null;
					}
				}
			}

			/// <summary>
			/// Starts a one-point path shared by both edges, whose PathNode chain has one node as
			/// both head and tail.
			/// </summary>
			public OutPath CreateOutPath(ActiveEdge first, ActiveEdge second, Point2I point)
			{
				PathNode node = new PathNode() { Point = point };
				OutPath path = new OutPath() { HeadNode = node, TailNode = node };
				path.AddLast(point);
				first.Output = path;
				second.Output = path;
				return path;
			}

			/// <summary>
			/// Merges first's path into second's. While the edges are collinear and both have a
			/// PrevActive, each path loses the shared segment's end point and the walk steps to the
			/// previous edges. A negative angle comparison puts first's points in front of second's
			/// path, otherwise after it: first [a,b] and second [c] give [a,b,c] or [c,a,b].
			/// </summary>
			public void JoinOutPaths(ActiveEdge first, ActiveEdge second)
			{
				OutPath firstPath = first.Output;
				OutPath secondPath = second.Output;

				int comparison = Vector2I.CompareAngles(
					new Vector2I(first.Edge.DeltaX, first.Edge.DeltaY),
					new Vector2I(second.Edge.DeltaX, second.Edge.DeltaY));

				while (comparison == 0 && first.PrevActive != null && second.PrevActive != null)
				{
					Point2I top = new Point2I(first.CurrentX + first.Edge.DeltaX, first.Edge.TopY);

					Point2I firstBottom = new Point2I(first.CurrentX, first.Edge.TopY - first.Edge.DeltaY);
					RemoveEndPoint(firstPath, firstBottom, top);

					Point2I secondBottom = new Point2I(second.CurrentX, second.Edge.TopY - second.Edge.DeltaY);
					RemoveEndPoint(secondPath, secondBottom, top);

					first = first.PrevActive;
					second = second.PrevActive;

					comparison = Vector2I.CompareAngles(
						new Vector2I(first.Edge.DeltaX, first.Edge.DeltaY),
						new Vector2I(second.Edge.DeltaX, second.Edge.DeltaY));
				}

				if (comparison < 0)
				{
					for (LinkedListNode<Point2I> node = firstPath.Last; node != null; node = node.Previous)
						secondPath.AddFirst(node.Value);
				}
				else
				{
					foreach (Point2I point in firstPath)
						secondPath.AddLast(point);
				}

				// The active edges that held the first path, its other end among them, go on with
				// the joined one.
				foreach (ActiveEdge active in activeEdges)
					if (active.Output == firstPath)
						active.Output = secondPath;
			}

			/// <summary>
			/// Drops the last point when the path ends with the given bottom-to-top segment, else
			/// drops the first point. The path must not be empty.
			/// </summary>
			private static void RemoveEndPoint(OutPath path, Point2I bottom, Point2I top)
			{
				if (path.Last.Value == top &&
					path.Last.Previous != null &&
					path.Last.Previous.Value == bottom)
				{
					path.RemoveLast();
					return;
				}

				path.RemoveFirst();
			}

			/// <summary>
			/// A FillState 1 edge adds at the path's front, a FillState 2 edge at its back, and
			/// FillState 0 adds nothing; the paths are then joined if the two edges hold different
			/// ones.
			/// </summary>
			public void AddOutputPoint(ActiveEdge first, ActiveEdge second, Point2I point)
			{
				if (first.Edge.FillState == 1)
					first.PrependPoint(point);
				else if (first.Edge.FillState == 2)
					first.AppendPoint(point);

				if (first.Output != null && second.Output != null && first.Output != second.Output)
					JoinOutPaths(first, second);
			}

			private EventQueue eventQueue = new EventQueue();
			private List<ActiveEdge> activeEdges = new List<ActiveEdge>();
			private Sweep.EdgeComparer comparer = new Sweep.EdgeComparer();

			internal class EdgeComparer : IComparer<ActiveEdge>
			{
				private int sweepY;

				public int SweepY
				{
					get { return sweepY; }
					set { sweepY = value; }
				}

				/// <summary>
				/// Ties on X are broken by direction angle, so two edges leaving the same point are
				/// ordered as they lie above it: the one with the greater angle, further left, first.
				/// </summary>
				public int Compare(ActiveEdge first, ActiveEdge second)
				{
					// Both X values are interpolated at SweepY, so the order holds for the scan
					// line last set.
					double firstX = first.Edge.GetXAt(sweepY), secondX = second.Edge.GetXAt(sweepY);

					if (firstX < secondX)
						return -1;
					if (firstX > secondX)
						return 1;

					return Vector2I.CompareAngles
					(
						new Vector2I(second.Edge.DeltaX, second.Edge.DeltaY),
						new Vector2I(first.Edge.DeltaX, first.Edge.DeltaY)
					);
				}
			}
		}

		/// <summary>
		/// Output boundary as a point list, with a parallel PathNode chain reached through HeadNode
		/// and TailNode.
		/// </summary>
		internal class OutPath : LinkedList<Point2I>
		{
			private PathNode headNode;

			[Obsolete("TODO: Is this really needed?")]
			public PathNode HeadNode
			{
				get { return headNode; }
				set { headNode = value; }
			}

			private PathNode tailNode;

			[Obsolete("TODO: Is this really needed?")]
			public PathNode TailNode
			{
				get { return tailNode; }
				set { tailNode = value; }
			}
		}

		internal class PathNode
		{
			private Point2I point;

			public Point2I Point
			{
				get { return point; }
				set { point = value; }
			}

			private PathNode next;

			public PathNode Next
			{
				get { return next; }
				set { next = value; }
			}
		}

		/// <summary>
		/// One polygon segment stored from its lower end: BottomX on row TopY - DeltaY, with DeltaY
		/// never negative. PolygonKind is 1 for clip and 2 for subject, FillState is 0 until the
		/// sweep sets 1 or 2, and NextEdge continues the bound upward.
		/// </summary>
		internal class Edge
		{
			private int bottomX;
			private int topY;
			private int deltaX;
			private int deltaY;
			private byte polygonKind;
			private byte fillState;
			private Edge nextEdge;

			/// <summary>
			/// Endpoints are swapped when needed so the bottom is lower: (5,3) to (1,0) gives
			/// BottomX 1, TopY 3, DeltaX 4, DeltaY 3. A horizontal keeps (x1,y1) as its bottom.
			/// </summary>
			public Edge(int x1, int y1, int x2, int y2)
			{
				if (y1 <= y2)
				{
					bottomX = x1;
					topY = y2;
					deltaX = x2 - x1;
					deltaY = y2 - y1;
				}
				else
				{
					bottomX = x2;
					topY = y1;
					deltaX = x1 - x2;
					deltaY = y1 - y2;
				}
			}

			public int BottomX
			{
				get { return bottomX; }
				set { bottomX = value; }
			}

			public byte PolygonKind
			{
				get { return polygonKind; }
				set { polygonKind = value; }
			}

			public int TopY
			{
				get { return topY; }
				set { topY = value; }
			}

			public int DeltaX
			{
				get { return deltaX; }
				set { deltaX = value; }
			}

			public int DeltaY
			{
				get { return deltaY; }
				set { deltaY = value; }
			}

			public byte FillState
			{
				get { return fillState; }
				set { fillState = value; }
			}

			public Edge NextEdge
			{
				get { return nextEdge; }
				set { nextEdge = value; }
			}

			public Edge FindLast()
			{
				return FindLastOf(this);
			}

			/// <summary>
			/// Follows NextEdge to the top edge of a bound; a null input returns null.
			/// </summary>
			public static Edge FindLastOf(Edge edge)
			{
				while (edge != null && edge.nextEdge != null)
					edge = edge.nextEdge;

				return edge;
			}

			public double GetXAt(int scanLine)
			{
				double x = bottomX;

				if (deltaY == 0)
					return x;

				// Y is interpolated from the edge's bottom row (TopY - DeltaY). Example: bottom
				// (2,0), DeltaX 6, DeltaY 3, scan line 2 gives 2 + 2*6/3 = 6. The product is
				// formed in double, so large spans do not overflow.
				x += (double)(scanLine - (topY - deltaY)) * deltaX / (double)deltaY;

				return x;
			}

			/// <summary>
			/// Merges a following horizontal into this one by summing DeltaX; the Y fields are
			/// unchanged.
			/// </summary>
			internal void AddDelta(Edge other)
			{
				deltaX += other.deltaX;
			}

			/// <summary>
			/// Same segment from its other end: BottomX 2 with DeltaX 5 becomes BottomX 7 with
			/// DeltaX -5.
			/// </summary>
			internal void Reverse()
			{
				bottomX += deltaX;
				deltaX = -deltaX;
			}

			public override string ToString()
			{
				return string.Format(
					StringTable.GetString(28511),
					new object[] { polygonKind, bottomX, topY, deltaX, deltaY, fillState });
			}
		}

		/// <summary>
		/// An edge on the current scan line: Edge is its current segment, CurrentX that segment's
		/// BottomX, and Output the path it helps bound. JoinOutPaths follows PrevActive.
		/// </summary>
		internal class ActiveEdge
		{
			private Edge edge;
			private int currentX;

			public Edge Edge
			{
				get { return edge; }
				set { edge = value; }
			}

			public int CurrentX
			{
				get { return currentX; }
				set { currentX = value; }
			}

			private ActiveEdge prevActive;

			public ActiveEdge PrevActive
			{
				get { return prevActive; }
				set { prevActive = value; }
			}

			private ActiveEdge nextActive;

			public ActiveEdge NextActive
			{
				get { return nextActive; }
				set { nextActive = value; }
			}

			private OutPath output;

			public OutPath Output
			{
				get { return output; }
				set { output = value; }
			}

			/// <summary>
			/// Needs an Output with HeadNode set, as CreateOutPath makes. The new node is linked
			/// after the old head and becomes HeadNode, and the point goes at the front of the
			/// list.
			/// </summary>
			public void PrependPoint(Point2I point)
			{
				PathNode node = new PathNode() { Point = point };
				output.HeadNode.Next = node;
				output.HeadNode = node;
				output.AddFirst(point);
			}

			/// <summary>
			/// Mirrors PrependPoint at the tail: the new node is linked after TailNode, and the
			/// point goes at the end of the list.
			/// </summary>
			public void AppendPoint(Point2I point)
			{
				PathNode node = new PathNode() { Point = point };
				output.TailNode.Next = node;
				output.TailNode = node;
				output.AddLast(point);
			}
		}
	}
}
