/*
 * Tests whether the contours of a polygon cross one another by sweeping a vertical line left to
 * right. Sweep points, ordered by X, carry lists of edges to insert, remove, or remove and
 * reinsert at that X. SweepLine walks them and keeps the active edges in a red-black tree ordered
 * by their Y at the current X. Each inserted edge is tested against its neighbours: a crossing
 * within one contour is queued as a new sweep point ahead, while a proper crossing between
 * different contours, or overlapping Y spans of different contours, stops the sweep with
 * HasIntersection set. ContourInfo pairs a contour's points with their bounds.
 */
using System;
using System.Collections.Generic;
using QUAVIRA.Collections.Generic;

namespace QUAVIRA.Math.Geometry;

public partial class Polygon2D : List<Point2D>, IShape2D
{
	#region Types

	private static partial class SweepHelpers
	{
		#region Types

		internal partial class SweepPoint : IComparable<SweepPoint>
		{
			#region Types

			/// <summary>
			/// Lets a bare Point2D be looked up in a SweepPointSet without building a SweepPoint;
			/// like SweepPoint.CompareTo it compares X only, so any point with exactly equal X
			/// matches whatever its Y.
			/// </summary>
			public class SweepPointKey : IComparable<SweepPoint>
			{
				#region Properties

				/// <summary>
				/// Assigned just before each lookup, because SweepLine reuses one key instance for
				/// every search.
				/// </summary>
				public Point2D Point { get; set; }

				#endregion

				#region Methods

				public int CompareTo(SweepPoint a)
				{
					if (Point.X < a.Point.X)
					{
						return -1;
					}
					if (Point.X > a.Point.X)
					{
						return 1;
					}
					return 0;
				}

				#endregion
			}

			#endregion

			#region Fields

			private Point2D point;
			/// <summary>
			/// These lists stay null until the matching Store property is first read; the plain
			/// properties return them as they are, so readers such as DetectIntersections must test
			/// for null.
			/// </summary>
			private List<SweepEdge> coincidentEdges;
			private List<SweepEdge> overlapEdges;
			private List<SweepEdge> boundaryEdges;

			#endregion

			#region Constructors

			public SweepPoint(Point2D point)
			{
				this.point = point;
			}

			#endregion

			#region Properties

			/// <summary>
			/// The vertex location.
			/// </summary>
			public Point2D Point
			{
				get => point;
				set => point = value;
			}

			public List<SweepEdge> CoincidentEdges => coincidentEdges;

			public List<SweepEdge> OverlapEdges => overlapEdges;

			public List<SweepEdge> BoundaryEdges => boundaryEdges;

			public List<SweepEdge> CoincidentEdgeStore => coincidentEdges ?? (coincidentEdges = new List<SweepEdge>());

			public List<SweepEdge> OverlapEdgeStore => overlapEdges ?? (overlapEdges = new List<SweepEdge>());

			public List<SweepEdge> BoundaryEdgeStore =>
				boundaryEdges ?? (boundaryEdges = new List<SweepEdge>());

			#endregion

			#region Methods

			public override string ToString()
			{
				return point.ToString();
			}

			/// <summary>
			/// Orders by X alone, so two points with equal X and different Y compare equal and the
			/// tree treats them as the same key.
			/// </summary>
			public int CompareTo(SweepPoint a)
			{
				if (point.X < a.point.X)
				{
					return -1;
				}
				if (point.X > a.point.X)
				{
					return 1;
				}
				return 0;
			}

			#endregion
		}

		/// <summary>
		/// The sweep points in ascending X. The sweep adds the crossings it finds ahead of it while
		/// it walks them.
		/// </summary>
		internal class SweepPointSet : RedBlackTree<SweepPoint>
		{
			/// <summary>
			/// A point that compares equal to the key, or null.
			/// </summary>
			public SweepPoint Find(IComparable<SweepPoint> key)
			{
				// Binary descent using the key's comparison; because keys compare on X, this
				// returns the first node met whose X equals the key's X exactly.
				Node node = Root;
				while (node != null)
				{
					int c = key.CompareTo(node.Value);
					if (c == 0)
					{
						return node.Value;
					}
					node = c < 0 ? node.Left : node.Right;
				}
				return null;
			}
		}

		internal class SweepLine : IComparer<SweepEdge>
		{
			#region Fields

			private IList<EdgeSpan> contours;
			private SweepPointSet sweepPoints;
			/// <summary>
			/// Created once in the constructor and never reset, so a second DetectIntersections
			/// call resumes where the previous one stopped instead of restarting.
			/// </summary>
			private RedBlackTree<SweepPoint>.ForwardEnumerator pointEnumerator;
			private double tolerance;
			private RedBlackTree<SweepEdge> activeEdges;
			private bool intersectionFound;
			private SweepPoint currentPoint;
			private RedBlackTree<SweepEdge>.ForwardEnumerator edgeEnumerator;
			private SweepPoint.SweepPointKey searchKey;

			#endregion

			#region Constructors

			public SweepLine(IList<EdgeSpan> contours, SweepPointSet sweepPoints, double tolerance)
			{
				this.contours = contours;
				this.sweepPoints = sweepPoints;
				this.tolerance = tolerance;
				pointEnumerator = (RedBlackTree<SweepPoint>.ForwardEnumerator)sweepPoints.GetEnumerator();
				// The tree uses this SweepLine as its comparer, so edge order is computed at
				// whatever currentPoint holds when the tree compares.
				activeEdges = new RedBlackTree<SweepEdge>(this);
				edgeEnumerator = new RedBlackTree<SweepEdge>.ForwardEnumerator(activeEdges);
				searchKey = new SweepPoint.SweepPointKey();
			}

			#endregion

			#region Properties

			public bool HasIntersection => intersectionFound;

			#endregion

			#region Methods

			/// <summary>
			/// Per sweep point the steps run in a fixed order: insert CoincidentEdges, remove
			/// OverlapEdges, then remove every BoundaryEdge before reinserting them all, so their
			/// new order at this X is computed with none of them still in the tree. Any insert that
			/// finds a crossing between contours ends the sweep at once.
			/// </summary>
			public void DetectIntersections()
			{
				intersectionFound = false;
				while (pointEnumerator.MoveNext())
				{
					currentPoint = pointEnumerator.Current;
					if (currentPoint.CoincidentEdges != null)
					{
						foreach (SweepEdge edge in currentPoint.CoincidentEdges)
						{
							if (InsertEdge(edge))
							{
								return;
							}
						}
					}
					if (currentPoint.OverlapEdges != null)
					{
						foreach (SweepEdge edge in currentPoint.OverlapEdges)
						{
							RemoveEdge(edge);
						}
					}
					if (currentPoint.BoundaryEdges != null)
					{
						foreach (SweepEdge edge in currentPoint.BoundaryEdges)
						{
							RemoveEdge(edge);
						}
						foreach (SweepEdge edge in currentPoint.BoundaryEdges)
						{
							if (InsertEdge(edge))
							{
								return;
							}
						}
					}
					// The span pass only runs when more than two edges are active; with two or
					// fewer there is no pair of contours to compare.
					if (activeEdges.Count > 2)
					{
						foreach (EdgeSpan contour in contours)
						{
							contour.StartPass();
						}
						Queue<EdgeSpan> openSpans = new Queue<EdgeSpan>();
						foreach (SweepEdge edge in activeEdges)
						{
							// Edges whose Slope is positive infinity are skipped in the span pass.
							if (double.IsPositiveInfinity(edge.Slope))
							{
								continue;
							}
							edge.EvaluateAt(currentPoint.Point.X);
							// Walking edges bottom to top, an even count for a contour opens a
							// span at this Y and an odd count closes it. Example: A at Y 0, B at
							// 1, A at 2, B at 3 gives A the span [0,2], queued at Y 2, and B
							// [1,3], queued at Y 3; then A's span is tested against B's with
							// Overlaps.
							if (edge.Contour.EdgeCount % 2 == 0)
							{
								if (edge.Contour.Span == null)
								{
									edge.Contour.Span = new IntervalD(edge.PointAtSweep.Y, false, edge.PointAtSweep.Y, false);
								}
								else
								{
									edge.Contour.Span.Min = edge.PointAtSweep.Y;
									edge.Contour.Span.Max = edge.PointAtSweep.Y;
								}
							}
							else
							{
								// Relies on the same contour's earlier even-count visit in this
								// pass having created Span.
								edge.Contour.Span.Max = edge.PointAtSweep.Y;
								if (!openSpans.Contains(edge.Contour))
								{
									openSpans.Enqueue(edge.Contour);
								}
							}
							edge.Contour.EdgeCount++;
							foreach (EdgeSpan span in openSpans)
							{
								if (span != edge.Contour && span.Span.Overlaps(edge.Contour.Span, tolerance))
								{
									intersectionFound = true;
									return;
								}
							}
							// Drops the oldest entry once two are queued, so each edge is compared
							// with at most the two most recently closed spans.
							if (openSpans.Count > 1)
							{
								openSpans.Dequeue();
							}
						}
					}
				}
			}

			private void RemoveEdge(SweepEdge edge)
			{
				// Removes by stored node rather than by search, so it works even when Compare at
				// the new X would no longer locate the edge.
				activeEdges.Remove(edge.TreeNode);
				edge.TreeNode = null;
			}

			private bool InsertEdge(SweepEdge edge)
			{
				// The node is kept on the edge so RemoveEdge can take it out later without a
				// lookup.
				RedBlackTree<SweepEdge>.Node node = activeEdges.TryAdd(edge);
				edge.TreeNode = node;
				edgeEnumerator.CurrentNode = node;
				if (edgeEnumerator.MovePrevious())
				{
					RedBlackTree<SweepEdge>.Node below = edgeEnumerator.CurrentNode;
					below.Value.EvaluateAt(currentPoint.Point.X);
					if (CheckOverlap(edge, below.Value, currentPoint.Point))
					{
						return true;
					}
					// Keeps walking down while edges share the immediate neighbour's Y within
					// tolerance, so every edge meeting at that height is tested, not only the
					// nearest.
					while (edgeEnumerator.MovePrevious())
					{
						edgeEnumerator.CurrentNode.Value.EvaluateAt(currentPoint.Point.X);
						if (!MathUtil.AreApproxEqual(below.Value.PointAtSweep.Y, edgeEnumerator.Current.PointAtSweep.Y, tolerance))
						{
							break;
						}
						if (CheckOverlap(edge, edgeEnumerator.Current, currentPoint.Point))
						{
							return true;
						}
					}
				}
				edgeEnumerator.CurrentNode = node;
				if (edgeEnumerator.MoveNext())
				{
					RedBlackTree<SweepEdge>.Node above = edgeEnumerator.CurrentNode;
					above.Value.EvaluateAt(currentPoint.Point.X);
					if (CheckOverlap(edge, above.Value, currentPoint.Point))
					{
						return true;
					}
					while (edgeEnumerator.MoveNext())
					{
						edgeEnumerator.CurrentNode.Value.EvaluateAt(currentPoint.Point.X);
						if (!MathUtil.AreApproxEqual(above.Value.PointAtSweep.Y, edgeEnumerator.Current.PointAtSweep.Y, tolerance))
						{
							break;
						}
						if (CheckOverlap(edge, edgeEnumerator.Current, currentPoint.Point))
						{
							return true;
						}
					}
				}
				return false;
			}

			/// <summary>
			/// For edges of different contours, any proper crossing counts as an intersection,
			/// while touching does not. For edges of the same contour, a single crossing ahead of
			/// the sweep (at a larger X, or the same X with Y above position.Y + tolerance) is
			/// queued as a sweep point, so the pair is handled when the sweep reaches it. Either
			/// way the pair is marked with MarkChecked so it is checked only once.
			/// </summary>
			private bool CheckOverlap(SweepEdge edge, SweepEdge other, Point2D position)
			{
				// Crossings at the current X are only queued if they lie above this limit, which
				// keeps points at or just above the current one from being queued again.
				double limitY = position.Y + tolerance;
				if (!edge.IsChecked(other))
				{
					if (edge.Contour == other.Contour)
					{
						if (!edge.SharesEndPoint(other))
						{
							double[] edgeParameters;
							double[] otherParameters;
							// Requiring exactly one parameter leaves out pairs that report more
							// than one, such as collinear overlaps.
							if (Segment2D.GetIntersectionParameters(edge.Segment, other.Segment, out edgeParameters, out otherParameters, tolerance) &&
								edgeParameters.Length == 1)
							{
								for (int i = 0; i < edgeParameters.Length; i++)
								{
									// Point on the edge at parameter t: Start plus t times the
									// edge's delta.
									Point2D intersection = edge.Segment.Start + edgeParameters[i] * edge.Segment.GetDelta();
									if (intersection.X < position.X)
									{
										continue;
									}
									if (intersection.X == position.X && intersection.Y <= limitY)
									{
										continue;
									}
									searchKey.Point = intersection;
									// Reuses an existing sweep point at this X, or adds a new one
									// that the forward enumerator will reach later.
									SweepPoint sweepPoint = sweepPoints.Find(searchKey);
									if (sweepPoint == null)
									{
										sweepPoint = new SweepPoint(intersection);
										sweepPoints.Add(sweepPoint);
									}
									// Edges with infinite slope are never queued for reordering
									// here.
									if (!double.IsInfinity(edge.Slope) && !double.IsInfinity(other.Slope))
									{
										// The first operand always runs and creates the
										// BoundaryEdges list, so the plain BoundaryEdges reads
										// below are never null. An edge is skipped when the
										// crossing's X is within tolerance of either of its
										// endpoint X values; for example, a crossing at X 5 on an
										// edge from X 2 to X 5 adds nothing.
										if (!sweepPoint.BoundaryEdgeStore.Contains(edge) &&
											!MathUtil.AreApproxEqual(sweepPoint.Point.X, edge.Segment.Start.X, tolerance) &&
											!MathUtil.AreApproxEqual(sweepPoint.Point.X, edge.Segment.End.X, tolerance))
										{
											if (sweepPoint.OverlapEdges == null || !sweepPoint.OverlapEdges.Contains(edge))
											{
												sweepPoint.BoundaryEdges.Add(edge);
											}
										}
										if (!sweepPoint.BoundaryEdges.Contains(other) &&
											!MathUtil.AreApproxEqual(sweepPoint.Point.X, other.Segment.Start.X, tolerance) &&
											!MathUtil.AreApproxEqual(sweepPoint.Point.X, other.Segment.End.X, tolerance))
										{
											if (sweepPoint.OverlapEdges == null || !sweepPoint.OverlapEdges.Contains(other))
											{
												sweepPoint.BoundaryEdges.Add(other);
											}
										}
									}
								}
							}
						}
					}
					else
					{
						bool touching;
						// Only a proper crossing between different contours counts; touching is
						// ignored.
						if (Segment2D.Intersects(edge.Segment, other.Segment, out touching) && !touching)
						{
							intersectionFound = true;
							return true;
						}
					}
					// Both directions are marked so the pair is skipped whichever edge is tested
					// first later.
					edge.MarkChecked(other);
					other.MarkChecked(edge);
				}
				return false;
			}

			/// <summary>
			/// Orders active edges by their Y at the current sweep X, then by FarEnd.Y, then by Order.
			/// Because of this the ordering depends on currentPoint, and edges must be removed and
			/// reinserted whenever their relative order changes.
			/// </summary>
			public int Compare(SweepEdge a, SweepEdge b)
			{
				// Both edges are evaluated at the current sweep X, so the same pair can compare
				// differently at a later sweep point.
				a.EvaluateAt(currentPoint.Point.X);
				b.EvaluateAt(currentPoint.Point.X);
				if (a.PointAtSweep.Y < b.PointAtSweep.Y)
				{
					return -1;
				}
				if (a.PointAtSweep.Y > b.PointAtSweep.Y)
				{
					return 1;
				}
				// Edges meeting at one Y are ordered by the Y of FarEnd, and then by Order.
				if (a.FarEnd.Y < b.FarEnd.Y)
				{
					return -1;
				}
				if (a.FarEnd.Y > b.FarEnd.Y)
				{
					return 1;
				}
				if (a.Order < b.Order)
				{
					return -1;
				}
				if (a.Order > b.Order)
				{
					return 1;
				}
				return 0;
			}

			#endregion
		}

		internal class ContourInfo
		{
			#region Fields

			private IList<Point2D> points;
			private bool isClosed;
			private Bounds2D bounds = new Bounds2D();

			#endregion

			#region Constructors

			public ContourInfo(IList<Point2D> points)
			{
				this.points = points;
				// Bounds are computed once here; later changes to the points list are not
				// reflected in them.
				bounds.Update(points);
			}

			#endregion

			#region Properties

			public IList<Point2D> Points => points;

			public Bounds2D Bounds => bounds;

			public bool IsClosed
			{
				get => isClosed;
				set => isClosed = value;
			}

			#endregion
		}

		#endregion
	}

	#endregion
}
