/*
 * Clips 3D polylines against 2D polygons by sweeping a horizontal scanline upward through the
 * plane. Each clip polygon and each subject polyline is first cut into edge chains that are
 * monotone in sweep order (y, then x). Successor links join each chain, and every lowest point
 * becomes a PointEvent. The events are sorted, linked from bottom to top and handed to a
 * ClipperImpl, whose Execute pops scanline heights in rising order, finds crossings of active
 * edges between two heights, and walks each scanline left to right while keeping the winding
 * counts that decide whether a polyline edge lies inside the clip region. Polyline pieces grow at
 * either end of PolylineChain objects through ChainEnd handles, and are finally converted into
 * ClippedPolyline3D results with per-point visibility and clip-intersection flags. The instance
 * form prepares the clip events once and reuses them, their edges and one clipper for every Clip
 * call; the static form builds everything anew on each call.
 */
using System;
using System.Collections.Generic;
using CryptoUtilities;

using GarlaviaIntersectionType = global::QUAVIRA.Math.Geometry.GarlaviaClipping.IntersectionType;

namespace QUAVIRA.Math.Geometry {
	/// <summary>
	/// Clips 3D polylines against a set of 2D clip polygons using a sweep line.
	/// The clip polygons are prepared once and can be reused for several subjects.
	/// </summary>
	public class GarlaviaNonDestructivePolylineClipper3D {
		/// <summary>
		/// The runtime runs this once, before the type is first used, so the EnsureLicensed call
		/// comes ahead of every constructor and every static Clip call. An exception thrown here
		/// leaves the type unusable for the rest of the application domain.
		/// </summary>
		static GarlaviaNonDestructivePolylineClipper3D() {
			LicenseChecker.EnsureLicensed(LicensedFeature.WwStandardNetCore);
		}

		/// <summary>
		/// Constructs a clipper, which clips polylines subsequently against the
		/// specified clip polygons.
		/// </summary>
		/// <param name="clip">Clip polygons.</param>
		/// <param name="polygonFillMode">Polygon fill mode for clip polygons.</param>
		public GarlaviaNonDestructivePolylineClipper3D(IEnumerable<Polygon2D> clip, PolygonFillMode polygonFillMode) :
			this(clip, false, polygonFillMode) {
		}

		/// <summary>
		/// Constructs a clipper, which clips polylines subsequently against the
		/// specified clip polygons.
		/// </summary>
		/// <param name="clip">Clip polygons.</param>
		/// <param name="reverseClipRegion">If true, clipping region is reversed.</param>
		/// <param name="polygonFillMode">Polygon fill mode for clip polygons.</param>
		public GarlaviaNonDestructivePolylineClipper3D(IEnumerable<Polygon2D> clip, bool reverseClipRegion,
			PolygonFillMode polygonFillMode) {
			IGarlaviaClipOperation clipOperation;
			// Each polygon contributes one LocalMinimumEvent per local minimum, and an empty
			// polygon contributes nothing. The events, and the ClipEdge objects they hold, stay in
			// clipPmPoints for the lifetime of this instance.
			foreach (Polygon2D polygon in clip) {
				SanitizedAddToClipList(polygon, true, clipPmPoints);
			}
			// Sorting here puts the stored clip events in sweep order; CreateSweepList sorts again
			// once a call's subject events have been appended.
			clipPmPoints.Sort();
			// The operation is fixed to Intersection. The single clipper built here is reused by
			// every later Clip call on this instance, so those calls share its lists and winding
			// state.
			clipOperation = GarlaviaClipOperation.Intersection;
			clipper = new ClipperImpl(clipOperation, polygonFillMode, reverseClipRegion);
		}

		/// <summary>
		/// Clips <paramref name="subject"/> against the clip polygons specified
		/// in the constructor.
		/// </summary>
		/// <param name="subject">Subject polylines.</param>
		/// <param name="clipped">True if anything was clipped away.</param>
		public IList<ClippedPolyline3D> Clip(IList<ClippedPolyline3D> subject, out bool clipped) {
			// Resetting the operation makes SetClipOperation recompute initialSubjectWinding and
			// reverseSubjectRegion, so each sweep starts from settings that match Intersection.
			clipper.SetClipOperation(GarlaviaClipOperation.Intersection);

			// First reinsert clip polygons.
			clipSweepPmPoints.AddRange(clipPmPoints);
			// Subject events are appended behind the copied clip events; a polyline marked Outside
			// or with no points adds none. CreateSweepList later puts the combined list in order.
			foreach (var polyline in subject) {
				AddPmPolylineToSubjectBundle(polyline, clipSweepPmPoints);
			}
			// Now clip
			IList<ClippedPolyline3D> result = DoClipping(clipper, clipSweepPmPoints);
			// Emptying the working list leaves only clipPmPoints for the next call to copy from.
			clipSweepPmPoints.Clear();
			// Execute clears this flag when a sweep starts and sets it whenever part of a subject
			// polyline is dropped or cut at the clip boundary.
			clipped = clipper.clipped;
			return result;
		}

		/// <summary>
		/// Clips <paramref name="subject"/> against <paramref name="clip"/>.
		/// </summary>
		/// <param name="clip">Clip polygons.</param>
		/// <param name="subject">Subject polyline.</param>
		/// <param name="fillMode">Fill mode.</param>
		public static IList<ClippedPolyline3D> Clip(IList<Polygon2D> clip, IList<ClippedPolyline3D> subject,
			PolygonFillMode fillMode) {
			// Same as the overload below, with the clip region not reversed.
			return Clip(clip, false, subject, fillMode);
		}

		/// <summary>
		/// Clips <paramref name="subject"/> against <paramref name="clip"/>.
		/// </summary>
		/// <param name="clip">Clip polygons.</param>
		/// <param name="reverseClipRegion">If true, clipping region is reversed.</param>
		/// <param name="subject">Subject polyline.</param>
		/// <param name="fillMode">Fill mode.</param>
		public static IList<ClippedPolyline3D> Clip(IList<Polygon2D> clip, bool reverseClipRegion,
			IList<ClippedPolyline3D> subject, PolygonFillMode fillMode) {
			// Everything here is local to the call: a fresh event list, fresh edges and a fresh
			// ClipperImpl, so no state carries over between calls.
			List<PointEvent> clipPmPoints = new List<PointEvent>();
			foreach (Polygon2D polygon in clip) {
				SanitizedAddToClipList(polygon, true, clipPmPoints);
			}
			foreach (var polyline in subject) {
				AddPmPolylineToSubjectBundle(polyline, clipPmPoints);
			}
			return DoClipping(new ClipperImpl(GarlaviaClipOperation.Intersection, fillMode, reverseClipRegion), clipPmPoints);
		}

		/// <summary>
		/// Splits the closed <paramref name="polygon"/> into monotone edge chains and adds
		/// an event for each local minimum to <paramref name="pmPoints"/>.
		/// </summary>
		/// <param name="polygon">The polygon.</param>
		/// <param name="clip">True if the polygon is a clip polygon.</param>
		/// <param name="pmPoints">Receives the local minimum events.</param>
		internal static void SanitizedAddToClipList(Polygon2D polygon, bool clip, List<PointEvent> pmPoints) {
			// An empty polygon yields no edges and no events.
			if (polygon.Count == 0) {
				return;
			}
			EdgeSource source = new PolygonEdgeSource();
			Point2D firstPoint = Point2D.NaN;
			Point2D lastPoint = polygon[0];
			// Scanning backward from the last vertex finds the nearest predecessor of vertex 0
			// that differs from it, and that pair forms the closing edge. Direction is the sign of
			// dy, or of dx when dy is 0. A rightward horizontal step therefore counts as upward,
			// which matches the y-then-x order of PointEvent.CompareTo.
			int pointIndex = polygon.Count - 1;
			int direction = 0;	// sign of direction
			for (; pointIndex >= 0; pointIndex--) {
				firstPoint = polygon[pointIndex];
				direction = System.Math.Sign(lastPoint.Y - firstPoint.Y);
				if (direction == 0) {
					direction = System.Math.Sign(lastPoint.X - firstPoint.X);
				}
				if (direction != 0) {
					break;
				}
			}
			// firstDirection is kept for closing the ring at the end. If every vertex equals
			// vertex 0, the scan ends at index -1, only this one zero-length edge is built, and
			// the loop below does not run.
			int firstDirection = direction;
			// Every ClipEdge stores its lower end as Bottom. Upward records whether the walk
			// through the vertices goes from Bottom to Top, so a downward step is stored with its
			// two points swapped.
			ClipEdge lastAdded = direction > 0 ?
				new ClipEdge(source, clip, firstPoint, lastPoint, true) :
				new ClipEdge(source, clip, lastPoint, firstPoint, false);
			ClipEdge firstAdded = lastAdded;
			firstPoint = lastPoint;
			// Vertices after limit equal vertex 0 and are already covered by the closing edge, so
			// the loop stops there.
			int limit = pointIndex;
			// break up the polygon as soon a direction change takes place in the vertex array
			for (pointIndex = 1; pointIndex <= limit; pointIndex++) {
				lastPoint = polygon[pointIndex];
				int newDirection = System.Math.Sign(lastPoint.Y - firstPoint.Y);
				if (newDirection == 0) {
					newDirection = System.Math.Sign(lastPoint.X - firstPoint.X);
				}
				// A repeated vertex gives a zero step and is skipped; firstPoint stays put, so the
				// next edge starts at the last distinct vertex.
				if (newDirection == 0) {
					continue;
				}
				ClipEdge newAdded;
				// Same direction means the chain continues. Successor always links a lower edge to
				// the edge above it; on a downward walk the new edge is the lower one, which is
				// why the assignment is reversed.
				if (newDirection == direction) {
					if (newDirection > 0) {
						newAdded = new ClipEdge(source, clip, firstPoint, lastPoint, true);
						lastAdded.Successor = newAdded;
					}
					else {
						newAdded = new ClipEdge(source, clip, lastPoint, firstPoint, false);
						newAdded.Successor = lastAdded;
					}
				}
				else if (newDirection > 0 && direction < 0) {
					// Down then up is a local minimum at firstPoint: both edges start there, and
					// the event holds both of them.
					newAdded = new ClipEdge(source, clip, firstPoint, lastPoint, true);
					pmPoints.Add(new LocalMinimumEvent(source, (Point3D)firstPoint, lastAdded, newAdded));
				}
				else {
					// Up then down is a local maximum. It gets no event and no Successor link, so
					// the upward chain ends at this vertex.
					newAdded = new ClipEdge(source, clip, lastPoint, firstPoint, false);
				}
				// Previous and Next always follow vertex order, whatever the direction; the sweep
				// uses them to find an edge's neighbours at the ends of a chain.
				newAdded.Previous = lastAdded;
				lastAdded.Next = newAdded;
				direction = newDirection;
				firstPoint = lastPoint;
				lastAdded = newAdded;
			}
			// close the ring
			if (firstDirection == direction) {
				if (firstDirection > 0) {
					lastAdded.Successor = firstAdded;
				}
				else {
					firstAdded.Successor = lastAdded;
				}
			}
			else if (firstDirection > 0 && direction < 0) {
				pmPoints.Add(new LocalMinimumEvent(source, (Point3D)firstPoint, lastAdded, firstAdded));
			}
			firstAdded.Previous = lastAdded;
			lastAdded.Next = firstAdded;
		}

		/// <summary>
		/// Splits <paramref name="polyline"/> into monotone edge chains and adds
		/// an event for each local minimum or lower end point to <paramref name="pmPoints"/>.
		/// </summary>
		internal static void AddPmPolylineToSubjectBundle(ClippedPolyline3D polyline,
			List<PointEvent> pmPoints) {
			// A polyline already known to lie outside is not swept and produces no output.
			if (polyline.InsideTestResult == InsideTestResult.Outside) {
				return;
			}
			int count = polyline.Polyline.Count;
			if (count == 0) {
				return;
			}
			EdgeSource source = new PolylineEdgeSource(polyline.Polyline.Closed);
			// A single point has no edges, so its event carries none; AddPolylineMinimum turns it
			// into a one-point chain.
			if (count == 1) {
				pmPoints.Add(new PolylineMinimumEvent(source, polyline.Polyline[0]));
				return;
			}
			Point3D firstPoint = Point3D.NaN;
			bool closed = polyline.Polyline.Closed;
			Point3D lastPoint = Point3D.NaN;
			int sweepIndex;
			int direction = 0;
			bool visible = false;
			int startIndex = 1;
			ClipEdge lastAdded;
			ClipEdge firstAdded;
			int firstDirection;
			// A closed polyline is walked like a polygon ring, starting with the closing edge from
			// the last distinct vertex into vertex 0. Unlike polygons, a step that keeps x and y
			// but changes z counts as upward. A vertical 3D segment therefore survives as a
			// zero-length edge (IsDegenerate) that carries its z change.
			if (closed) {
				lastPoint = polyline.Polyline[0];
				for (sweepIndex = count - 1; sweepIndex >= 0; sweepIndex--) {
					firstPoint = polyline.Polyline[sweepIndex];
					direction = System.Math.Sign(lastPoint.Y - firstPoint.Y);
					// A segment is drawn only if its start point's type, with the
					// clip-intersection bit masked off, is not Move. The result travels with the
					// edge as Visible.
					visible = (polyline.PointTypes[sweepIndex] & ClipPointType.IsNotClipIntersectionMask)
						!= ClipPointType.Move;
					if (direction == 0) {
						direction = System.Math.Sign(lastPoint.X - firstPoint.X);
					}
					if (direction != 0) {
						break;
					}
					if (lastPoint.Z != firstPoint.Z) {
						direction = 1;
						break;
					}
				}
				firstDirection = direction;
				lastAdded = direction > 0 ?
					new ClipEdge(source, false, firstPoint, lastPoint, true, visible) :
					new ClipEdge(source, false, lastPoint, firstPoint, false, visible);
				firstAdded = lastAdded;
			}
			else {
				// For an open line, the first distinct step from vertex 0 gives the first edge. If
				// that edge runs upward, vertex 0 is a lower end and gets an event with one edge.
				// If it runs downward, the lower end lies further along the line and is found
				// later.
				firstPoint = polyline.Polyline[0];
				visible = (polyline.PointTypes[0] & ClipPointType.IsNotClipIntersectionMask)
					!= ClipPointType.Move;
				for (sweepIndex = 1; sweepIndex < count; sweepIndex++) {
					lastPoint = polyline.Polyline[sweepIndex];
					direction = System.Math.Sign(lastPoint.Y - firstPoint.Y);
					if (direction == 0) {
						direction = System.Math.Sign(lastPoint.X - firstPoint.X);
					}
					if (direction != 0) {
						break;
					}
					if (lastPoint.Z != firstPoint.Z) {
						direction = 1;
						break;
					}
				}
				lastAdded = direction > 0 ?
					new ClipEdge(source, false, firstPoint, lastPoint, true, visible) :
					new ClipEdge(source, false, lastPoint, firstPoint, false, visible);
				if (direction > 0) {
					pmPoints.Add(new PolylineMinimumEvent(source, firstPoint, lastAdded, null));
				}
				// An open line forms no ring, so firstAdded stays null and firstDirection holds a
				// value that no sign can equal.
				firstAdded = null;
				firstDirection = int.MinValue;
				// The loop resumes after the point that ended the first edge and runs to the last
				// point.
				startIndex = sweepIndex + 1;
				sweepIndex = count - 1;
			}
			firstPoint = lastPoint;
			int limit = sweepIndex;
			// break up the polyline as soon a direction change takes place in the vertex array
			for (sweepIndex = startIndex; sweepIndex <= limit; sweepIndex++) {
				lastPoint = polyline.Polyline[sweepIndex];
				// An edge's visibility comes from the type of its start vertex, sweepIndex - 1.
				visible = (polyline.PointTypes[sweepIndex - 1] & ClipPointType.IsNotClipIntersectionMask)
					!= ClipPointType.Move;
				int lastDirection = System.Math.Sign(lastPoint.Y - firstPoint.Y);
				if (lastDirection == 0) {
					lastDirection = System.Math.Sign(lastPoint.X - firstPoint.X);
				}
				// Points equal in all three coordinates are skipped. Equal x and y with a
				// different z gives an upward zero-length edge.
				if (lastDirection == 0) {
					if (lastPoint.Z == firstPoint.Z) {
						// Cannot take a decision if this point should be included.
						continue;
					}
					lastDirection = 1;
				}
				ClipEdge newAdded;
				if (lastDirection == direction) {
					if (lastDirection > 0) {
						newAdded = new ClipEdge(source, false, firstPoint, lastPoint, true, visible);
						lastAdded.Successor = newAdded;
					}
					else {
						newAdded = new ClipEdge(source, false, lastPoint, firstPoint, false, visible);
						newAdded.Successor = lastAdded;
					}
				}
				else if (lastDirection > 0 && direction < 0) {
					newAdded = new ClipEdge(source, false, firstPoint, lastPoint, true, visible);
					pmPoints.Add(new PolylineMinimumEvent(source, firstPoint, lastAdded, newAdded));
				}
				else {
					newAdded = new ClipEdge(source, false, lastPoint, firstPoint, false, visible);
				}
				newAdded.Previous = lastAdded;
				lastAdded.Next = newAdded;
				direction = lastDirection;
				firstPoint = lastPoint;
				lastAdded = newAdded;
			}
			// A closed polyline is closed like a polygon ring, comparing the last direction with
			// the closing edge's direction.
			if (closed) {
				if (firstDirection == direction) {
					if (firstDirection > 0) {
						lastAdded.Successor = firstAdded;
					}
					else {
						firstAdded.Successor = lastAdded;
					}
				}
				else if (firstDirection > 0 && direction < 0) {
					pmPoints.Add(new PolylineMinimumEvent(source, firstPoint, lastAdded, firstAdded));
				}
				firstAdded.Previous = lastAdded;
				lastAdded.Next = firstAdded;
				return;
			}
			// An open line whose last edge runs downward ends at its lowest point, which needs its
			// own event holding that single edge.
			if (direction < 0) {
				pmPoints.Add(new PolylineMinimumEvent(source, lastPoint, lastAdded, null));
			}
		}

		/// <summary>
		/// Runs the sweep, then converts the collected PolylineChain objects into results, skipping
		/// chains that have no Head. outputPolylines is cleared afterwards because the instance
		/// form reuses the clipper. When nothing is left, the shared empty array is returned.
		/// </summary>
		private static IList<ClippedPolyline3D> DoClipping(ClipperBase clipper,
			List<PointEvent> localPmPoints) {
			CreateSweepList(clipper, localPmPoints);
			if (clipper.outputPolylines.Count == 0) {
				return empty;
			}
			List<ClippedPolyline3D> output =
				new List<ClippedPolyline3D>(clipper.outputPolylines.Count);
			foreach (PolylineChain resultPoly in clipper.outputPolylines) {
				if (resultPoly.Head != null) {
					output.Add(resultPoly.ToClippedPolyline3D());
				}
			}
			clipper.outputPolylines.Clear();
			if (output.Count == 0) {
				return empty;
			}
			return output;
		}

		/// <summary>
		/// Only the lowest event is handed to the clipper. The others are reached through Next
		/// links, and ScheduleNext feeds each one into the sweep when its turn comes. With no
		/// events, Execute is not called.
		/// </summary>
		private static void CreateSweepList(ClipperBase clipper, List<PointEvent> localPmPoints) {
			// if there are points to which the sweepline can be set
			if (localPmPoints.Count > 0) {
				// sort the list of points.
				localPmPoints.Sort();
				// link the points from bottom to top
				PointEvent lastAdded = localPmPoints[localPmPoints.Count - 1];
				// A reused event may still hold a Next link from an earlier sweep, so the last
				// event's link is cut explicitly.
				lastAdded.Next = null;
				for (int sweepIndex = localPmPoints.Count - 2; sweepIndex >= 0; sweepIndex--) {
					PointEvent pt = localPmPoints[sweepIndex];
					pt.Next = lastAdded;
					lastAdded = pt;
				}
				// The first scanline is the lowest event's y. Later heights are added as edges and
				// events are inserted.
				clipper.nextPointEvent = lastAdded;
				clipper.scanlines.Push(lastAdded.Point.Y);
				clipper.Execute();
			}
		}

		private readonly ClipperImpl clipper;
		/// <summary>
		/// Working list for one Clip call, holding the copied clip events plus that call's subject
		/// events; it is emptied at the end of each call.
		/// </summary>
		private readonly List<PointEvent> clipSweepPmPoints = new List<PointEvent>();
		/// <summary>
		/// Clip events built by the constructor. The list itself is not changed afterwards, though
		/// each sweep relinks the events in it.
		/// </summary>
		private readonly List<PointEvent> clipPmPoints = new List<PointEvent>();
		/// <summary>
		/// Shared zero-length result. Being an array, it is fixed-size, so adding to it through
		/// IList throws.
		/// </summary>
		private static readonly ClippedPolyline3D[] empty = new ClippedPolyline3D[0];

		/// <summary>
		/// Sweep line clipper base: processes scanlines from bottom to top and
		/// within each scanline the events from left to right.
		/// </summary>
		internal class ClipperBase {
			/// <summary>
			/// Decides which polygon edges contribute and how crossings are classified;
			/// SetClipOperation replaces it.
			/// </summary>
			public IGarlaviaClipOperation clipOperation;
			public PolygonFillMode polygonFillMode;
			public bool reverseClipRegion;
			public bool reverseSubjectRegion;
			public bool clipped;
			/// <summary>
			/// Windings at the left end of each scanline. In even-odd mode a reversed region is
			/// expressed by starting at 1 instead of 0, which flips every parity test.
			/// </summary>
			public int initialClipWinding;
			public int initialSubjectWinding;
			public int groupStartIndex;
			public int lastEventIndex;
			/// <summary>
			/// Index in nextActiveEdges where the edges of the current x begin; ProcessEdgeGroup
			/// and InsertActiveEdge work only from here on.
			/// </summary>
			private int groupStart;
			public double sweepX;
			public double sweepY;
			/// <summary>
			/// Lowest point event not yet processed; ScheduleNext moves it forward.
			/// </summary>
			public PointEvent nextPointEvent;
			/// <summary>
			/// Polygon chain ends that reach the current sweep point: a tail end waiting on the
			/// left and a head end on the right, which ProcessEdgeGroup connects.
			/// </summary>
			public ClipEdge pendingLeftEdge;
			public ClipEdge pendingRightEdge;
			public ChainEnd pendingLeftEnd;
			public ChainEnd pendingRightEnd;
			/// <summary>
			/// Edge whose head end reached the sweep point; a tail end that arrives after it is
			/// closed against it in ConnectTailEnd.
			/// </summary>
			public ClipEdge maximumEdge;
			public ClipEdge maximumPartner;
			public ChainEnd maximumEnd;
			/// <summary>
			/// Windings to the left of the edge being processed, reset to the initial values at the
			/// start of each scanline.
			/// </summary>
			protected int clipWinding;
			protected int subjectWinding;
			/// <summary>
			/// Last polygon edge output with a nonzero Side; IsEdgeInside uses it for a polyline
			/// edge lying on top of a clip edge.
			/// </summary>
			public ClipEdge lastContributingEdge;
			/// <summary>
			/// Whether the previous edge and the current edge lie inside the other region.
			/// UpdateWinding shifts the value one step, so that OutputEdge sees the value of its
			/// own edge.
			/// </summary>
			private bool insideBefore;
			private bool insideAfter;
			public bool insideClip;
			/// <summary>
			/// Number of open horizontal clip edges on the current scanline; while any are open,
			/// InsideClipRegion reports inside.
			/// </summary>
			public int horizontalClipCount;
			public int horizontalPolylineCount;
			/// <summary>
			/// Pending scanline heights, popped lowest first.
			/// </summary>
			public readonly ScanlineList scanlines = new ScanlineList();
			public readonly EventList events = new EventList();
			public int nextChainId = 1;
			public readonly List<OutputChain> finishedChains = new List<OutputChain>();
			public readonly LinkedList<PolylineChain> outputPolylines = new LinkedList<PolylineChain>();
			/// <summary>
			/// Double buffer of active edges. ProcessScanline builds nextActiveEdges in x order and
			/// swaps the two lists at the end; FindIntersections reorders the active list into the
			/// other buffer and swaps them back.
			/// </summary>
			public List<ClipEdge> activeEdges = new List<ClipEdge>();
			public List<ClipEdge> nextActiveEdges = new List<ClipEdge>();
			/// <summary>
			/// Horizontal edges lying on the current scanline, kept apart and in x order, because
			/// they meet the scanline along their whole length rather than at one x.
			/// </summary>
			public readonly List<ClipEdge> horizontalEdges = new List<ClipEdge>();
			private List<Intersection> intersections = new List<Intersection>();
			/// <summary>
			/// Intersections whose y values differ by no more than 1e-06 are treated as lying on
			/// one row and are ordered by x.
			/// </summary>
			private Intersection.Comparer intersectionComparer = new Intersection.Comparer(1e-06);
			/// <summary>
			/// One reused instance of each of these three helpers; only one of each is in use at a
			/// time.
			/// </summary>
			private EdgeEvent edgeEvent = new EdgeEvent();
			private OutputHandler.PendingConnection pendingConnection = new OutputHandler.PendingConnection();
			private OutputHandler.NewPolygon newPolygon = new OutputHandler.NewPolygon();

			/// <summary>
			/// Constructs the clipper.
			/// </summary>
			/// <param name="clipOperation">Clip operation.</param>
			/// <param name="polygonFillMode">Polygon fill mode for clip polygons.</param>
			/// <param name="reverseClipRegion">If true, clipping region is reversed.</param>
			public ClipperBase(IGarlaviaClipOperation clipOperation, PolygonFillMode polygonFillMode,
				bool reverseClipRegion) {
				this.clipOperation = clipOperation;
				this.polygonFillMode = polygonFillMode;
				this.reverseClipRegion = reverseClipRegion;
				reverseSubjectRegion = clipOperation.SubjectRegionReversed;
				// Example: with reverseClipRegion set in even-odd mode, initialClipWinding is 1.
				// InsideClip, (1 & 1) != 0, is then true to the left of the first clip edge, and
				// each clip edge toggles it. The flag is cleared so that SetSideEvenOdd does not
				// apply the reversal a second time.
				if (polygonFillMode != PolygonFillMode.NonZero) {
					initialClipWinding = reverseClipRegion ? 1 : 0;
					this.reverseClipRegion = false;
					initialSubjectWinding = reverseSubjectRegion ? 1 : 0;
					reverseSubjectRegion = false;
				}
			}

			/// <summary>
			/// Sets the clip operation.
			/// </summary>
			/// <param name="clipOperation">The clip operation.</param>
			public void SetClipOperation(IGarlaviaClipOperation clipOperation) {
				this.clipOperation = clipOperation;
				// Applies the same even-odd conversion as the constructor, but only to the subject
				// side.
				if (polygonFillMode != PolygonFillMode.NonZero) {
					initialSubjectWinding = clipOperation.SubjectRegionReversed ? 1 : 0;
					reverseSubjectRegion = false;
				}
				else {
					reverseSubjectRegion = clipOperation.SubjectRegionReversed;
				}
			}

			/// <summary>
			/// Runs the sweep over all scanlines.
			/// </summary>
			public void Execute() {
				clipped = false;
				// The first scanline has nothing active yet, so it skips the intersection pass.
				// Every later scanline first handles the crossings between the previous height and
				// this one, then the events on the line itself.
				double? y = scanlines.Pop();
				if (y.HasValue) {
					sweepY = y.Value;
					ProcessScanline();
					for (y = scanlines.Pop(); y.HasValue; y = scanlines.Pop()) {
						sweepY = y.Value;
						ProcessIntersections();
						ProcessScanline();
					}
				}
			}

			protected virtual void ProcessScanline() {
				nextActiveEdges.Clear();
				groupStartIndex = 0;
				groupStart = 0;
				clipWinding = initialClipWinding;
				insideClip = false;
				subjectWinding = initialSubjectWinding;
				// Only the leftmost active edge is queued. The shared EdgeEvent re-queues itself
				// with the next active edge after each edge is processed, so edges come out in x
				// order, mixed with point and position events.
				if (activeEdges.Count > 0) {
					ClipEdge firstEdge = activeEdges[0];
					edgeEvent.Set(firstEdge, 0);
					events.Push(edgeEvent);
				}
				// Only the first point event at this height is queued; ScheduleNext adds the next
				// one when this one is processed.
				if (nextPointEvent != null && nextPointEvent.Point.Y == sweepY) {
					events.AddNew(nextPointEvent);
				}
				pendingLeftEdge = null;
				pendingLeftEnd = null;
				pendingRightEdge = null;
				pendingRightEnd = null;
				maximumEdge = null;
				SweepEvent sweepEvent = events.Pop();
				sweepX = sweepEvent.X;
				while (sweepEvent != null) {
					// When x advances, the edges gathered at the previous x are finished and the
					// new group starts at the end of nextActiveEdges. insideClip is recomputed
					// from the winding so far, and horizontal edges ending at or before the new x
					// are advanced.
					if (sweepEvent.X > sweepX) {
						ProcessEdgeGroup();
						groupStartIndex = lastEventIndex;
						groupStart = nextActiveEdges.Count;
						insideClip = InsideClip;
						sweepX = sweepEvent.X;
						ProcessHorizontalEdges();
					}
					sweepEvent.Process(this);
					sweepEvent = events.Pop();
				}
				// The last group is finished once the queue is empty. The buffers are then
				// swapped, so the edges collected for the next scanline become the active list.
				ProcessEdgeGroup();
				List<ClipEdge> swap = activeEdges;
				activeEdges = nextActiveEdges;
				nextActiveEdges = swap;
			}

			/// <summary>
			/// A horizontal edge whose right end (Top.X) is at or left of sweepX is finished here.
			/// A horizontal successor takes its slot and gets a PositionEvent at its own end. A
			/// sloped successor moves to nextActiveEdges and its top height becomes a scanline.
			/// Without a successor, a polyline chain is finished. Removing an entry steps the index
			/// back, so the entry that moved into that slot is not skipped.
			/// </summary>
			internal virtual void ProcessHorizontalEdges() {
				maximumEdge = null;
				pendingLeftEdge = null;
				pendingLeftEnd = null;
				pendingRightEdge = null;
				pendingRightEnd = null;
				for (int index = 0; index < horizontalEdges.Count; index++) {
					ClipEdge edge = horizontalEdges[index];
					edge.UpdatePendingEnds(this);
					if (edge.Top.X <= sweepX) {
						ClipEdge successor = edge.Successor;
						if (successor != null) {
							edge.PropagateSide();
							successor.CurrentX = successor.Bottom.X;
							if (successor.IsHorizontal) {
								horizontalEdges[index] = successor;
								if (edge.Source.IsPolyline) {
									edge.AddPoint(edge.Top, edge.DrawInside, false);
								}
								events.AddIfAbsent(new PositionEvent(successor.Top.X));
							}
							else {
								horizontalEdges.RemoveAt(index);
								index--;
								InsertActiveEdge(successor);
								scanlines.AddIfAbsent(successor.Top.Y);
								if (edge.Source.IsPolyline) {
									horizontalPolylineCount--;
									edge.AddPoint(edge.Top, edge.DrawInside, false);
								}
								if (edge.IsClip) {
									horizontalClipCount--;
									insideClip = true;
								}
							}
						}
						else {
							horizontalEdges.RemoveAt(index);
							index--;
							if (edge.Source.IsPolyline) {
								edge.FinishPolyline(this);
								horizontalPolylineCount--;
							}
							if (edge.IsClip) {
								horizontalClipCount--;
								insideClip = true;
							}
						}
					}
				}
			}

			/// <summary>
			/// Updates windings and outputs the edges inserted at the current sweep point.
			/// </summary>
			public void ProcessEdgeGroup() {
				// Edges are output one step late: each edge reaches OutputEdge only after the next
				// edge's UpdateWinding has run. This lets ResolveCoincidentSides first compare the
				// edge with its right neighbour, and leaves insideBefore holding the value
				// computed for the edge itself. The last edge is output after the loop.
				lastContributingEdge = null;
				insideAfter = false;
				OutputHandler handler = null;
				// A pending tail end from the left becomes the first handler, so the first
				// contributing edge continues that chain instead of starting a new one.
				if (pendingLeftEdge != null) {
					pendingConnection.Set(pendingLeftEdge, pendingLeftEnd);
					handler = pendingConnection;
				}
				int count = nextActiveEdges.Count;
				ClipEdge previous = null;
				if (count > groupStart) {
					int index = groupStart;
					previous = nextActiveEdges[index];
					UpdateWinding(previous);
					index++;
					for (; index < count; index++) {
						ClipEdge edge = nextActiveEdges[index];
						UpdateWinding(edge);
						ResolveCoincidentSides(previous, edge);
						OutputEdge(previous, ref handler);
						previous = edge;
					}
				}
				if (horizontalEdges.Count > 0) {
					// Horizontal edges lie along the scanline, so their winding changes are undone
					// afterwards. The windings carried past this x are then those of the sloped
					// edges only.
					int savedClipWinding = clipWinding;
					int savedSubjectWinding = subjectWinding;
					int index = 0;
					if (previous == null) {
						previous = horizontalEdges[index];
						UpdateWinding(previous);
					}
					else {
						ClipEdge edge = horizontalEdges[index];
						UpdateWinding(edge);
						ResolveCoincidentSides(previous, edge);
						OutputEdge(previous, ref handler);
						previous = edge;
					}
					int horizontalCount = horizontalEdges.Count;
					index++;
					for (; index < horizontalCount; index++) {
						ClipEdge edge = horizontalEdges[index];
						UpdateWinding(edge);
						ResolveCoincidentSides(previous, edge);
						OutputEdge(previous, ref handler);
						previous = edge;
					}
					if (previous != null) {
						insideBefore = insideAfter;
						OutputEdge(previous, ref handler);
					}
					clipWinding = savedClipWinding;
					subjectWinding = savedSubjectWinding;
				}
				else if (previous != null) {
					insideBefore = insideAfter;
					OutputEdge(previous, ref handler);
				}
				// A pending tail end on the left and a pending head end on the right are merged at
				// the sweep point. If a NewPolygon handler is still waiting for a partner, its
				// edge takes over the pending head end instead, and gets the sweep point unless it
				// is that same edge.
				if (handler != null && pendingRightEdge != null) {
					if (handler == pendingConnection) {
						MergeEndsAt(pendingLeftEdge, pendingLeftEnd, pendingRightEdge, pendingRightEnd, new Point2D(sweepX, sweepY));
						return;
					}
					OutputHandler.NewPolygon newPolygonHandler = (OutputHandler.NewPolygon)handler;
					newPolygonHandler.Edge.OutputEnd = pendingRightEnd;
					if (newPolygonHandler.Edge != pendingRightEdge) {
						AddSweepPoint(newPolygonHandler.Edge);
					}
				}
			}

			/// <summary>
			/// Applies only to two polygon edges that both have a nonzero Side, the right one being
			/// marked coincident. Sides adding up to 3 (1 and 2) put the regions on opposite sides,
			/// so the shared edge bounds nothing and both edges are muted. Even-odd also mutes
			/// same-source pairs; NonZero mutes same-source pairs only when they run in opposite
			/// directions.
			/// </summary>
			private void ResolveCoincidentSides(ClipEdge left, ClipEdge right) {
				if (right.Coincident && right.Side != 0 && left.Side != 0 &&
					right.Source.IsPolygon && left.Source.IsPolygon) {
					if (polygonFillMode != PolygonFillMode.NonZero) {
						if (right.IsClip == left.IsClip || left.Side + right.Side == 3) {
							left.Side = 0;
							right.Side = 0;
						}
						return;
					}
					if (right.IsClip == left.IsClip) {
						if (right.Upward != left.Upward) {
							left.Side = 0;
							right.Side = 0;
						}
					}
					else if (left.Side + right.Side == 3) {
						left.Side = 0;
						right.Side = 0;
					}
				}
			}

			private void UpdateSide(ClipEdge edge) {
				int winding;
				bool reversed;
				if (edge.IsClip) {
					winding = clipWinding;
					reversed = reverseClipRegion;
				}
				else {
					winding = subjectWinding;
					reversed = reverseSubjectRegion;
				}
				if (polygonFillMode != PolygonFillMode.NonZero) {
					edge.SetSideEvenOdd(winding, reversed);
					return;
				}
				edge.SetSideNonZero(winding, reversed);
			}

			/// <summary>
			/// Both edges leave the same point. IsCounterClockwiseFrom decides which one is left,
			/// and the left one is inserted first, from groupStart. InsertEdge returns a negative
			/// code for horizontal edges: a horizontal left edge inserted at position 0 returns -2,
			/// so the right edge gets index -1. That puts a horizontal right edge at position 1 and
			/// a sloped right edge at the start of the group.
			/// </summary>
			internal void AddLocalMinimum(LocalMinimumEvent minimum) {
				ClipEdge left = minimum.Edge1;
				ClipEdge right = minimum.Edge2;
				if (left.IsCounterClockwiseFrom(right)) {
					MathUtil.Swap(ref left, ref right);
				}
				int index = InsertEdge(groupStart, left);
				InsertEdge(index + 1, right);
				if (left.IsClip) {
					if (left.IsHorizontal) {
						horizontalClipCount += 2;
						return;
					}
					if (right.IsHorizontal) {
						horizontalClipCount++;
					}
				}
			}

			/// <summary>
			/// A polyline has no inside, so Side is set from direction alone, and the two edges of
			/// a minimum get opposite Sides (1 and 2), the values that CrossPolyline and
			/// MarkPolylineCrossing compare. An event with no edges is a lone point: it becomes a
			/// one-point chain, visible only when the point lies inside the clip region.
			/// </summary>
			internal void AddPolylineMinimum(PolylineMinimumEvent minimum) {
				ClipEdge left = minimum.Edge1;
				ClipEdge right = minimum.Edge2;
				if (right != null && left.IsCounterClockwiseFrom(right)) {
					MathUtil.Swap(ref left, ref right);
				}
				if (left != null) {
					left.Side = left.Upward ? (byte)2 : (byte)1;
					int index = InsertPolylineEdge(groupStart, null, left);
					if (index < 0) {
						horizontalPolylineCount++;
					}
					if (right != null) {
						right.Side = (byte)(3 - left.Side);
						InsertPolylineEdge(index + 1, left, right);
						return;
					}
				}
				else {
					PolylineChain chain = new PolylineChain(nextChainId++, false);
					chain.AppendPoint(minimum.Point, InsideClipRegion, false);
					chain.Node = outputPolylines.AddLast(chain);
					if (!InsideClipRegion) {
						clipped = true;
					}
				}
			}

			private bool InsideClipRegion {
				get {
					return insideClip || horizontalClipCount > 0;
				}
			}

			/// <summary>
			/// Returns int.MinValue when every edge from here up the chain is degenerate and
			/// nothing was inserted.
			/// </summary>
			private int InsertPolylineEdge(int index, ClipEdge previous, ClipEdge edge) {
				edge = SkipDegenerateEdges(previous, edge);
				int result = int.MinValue;
				if (edge != null) {
					result = InsertEdge(index, edge);
					if (result < 0) {
						horizontalPolylineCount++;
					}
				}
				return result;
			}

			/// <summary>
			/// Zero-length edges at the start of a chain are not inserted. Their top points go
			/// straight into an output chain, each edge's Side is passed on to its successor, and
			/// the first edge with length, or null, is returned.
			/// </summary>
			private ClipEdge SkipDegenerateEdges(ClipEdge previous, ClipEdge edge) {
				while (edge != null && edge.IsDegenerate) {
					if (edge.Successor != null) {
						edge.Successor.Side = edge.Side;
					}
					bool inside = InsideClipRegion;
					// A degenerate first edge continues the previous edge's chain if there is one;
					// otherwise it opens a new chain that starts with its bottom point.
					if (edge.OutputEnd == null) {
						if (previous != null && previous.OutputEnd != null) {
							edge.OutputEnd = previous.OutputEnd;
						}
						else {
							PolylineChain chain = new PolylineChain(nextChainId++, edge.Source.IsClosed);
							chain.Node = outputPolylines.AddLast(chain);
							edge.OutputEnd = edge.Upward ? new TailEnd(chain) : new HeadEnd(chain);
							edge.AddPoint(edge.Bottom, inside, false);
						}
					}
					edge.AddPoint(edge.Top, inside, false);
					previous = edge;
					edge = edge.Successor;
				}
				return edge;
			}

			/// <summary>
			/// A polygon edge keeps no output end past this point. A contributing edge either
			/// becomes the waiting handler or is passed to the handler already waiting, which pairs
			/// it with the earlier edge. A non-contributing subject polygon edge marks clipped.
			/// </summary>
			private void OutputEdge(ClipEdge edge, ref OutputHandler handler) {
				if (edge.Source.IsPolygon) {
					edge.OutputEnd = null;
					bool inside = insideBefore;
					if (polygonFillMode == PolygonFillMode.NonZero) {
						if (edge.Side != 0 && clipOperation.IsEdgeContributingFillModeNonZero(inside)) {
							if (handler == null) {
								handler = newPolygon;
								newPolygon.Edge = edge;
							}
							else {
								if (handler.Handle(this, edge, inside)) {
									AddSweepPoint(edge);
								}
								handler = null;
							}
						}
						else if (!edge.IsClip) {
							clipped = true;
						}
					}
					else {
						if (edge.Side != 0 && clipOperation.IsEdgeContributingFillModeEvenOdd(inside)) {
							if (handler == null) {
								handler = newPolygon;
								newPolygon.Edge = edge;
							}
							else {
								if (handler.Handle(this, edge, inside)) {
									AddSweepPoint(edge);
								}
								handler = null;
							}
						}
						else if (!edge.IsClip) {
							clipped = true;
						}
					}
					lastContributingEdge = edge.Side != 0 ? edge : null;
					return;
				}
				// For a polyline edge, Inside is recomputed from the region to its left.
				bool wasInside = edge.Inside;
				edge.Inside = IsEdgeInside(edge);
				if (edge.OutputEnd == null) {
					ChainEnd end;
					// The neighbour is the edge below, the same edge EdgeBelow returns. An edge
					// starting at its own bottom vertex continues that neighbour's chain. Opposite
					// is used when the two run in opposite directions, because at a minimum one of
					// them grows the chain at its head and the other at its tail.
					ClipEdge neighbour = edge.Upward ? edge.Previous : edge.Next;
					if (sweepX == edge.Bottom.X && sweepY == edge.Bottom.Y &&
						neighbour != null && neighbour.OutputEnd != null) {
						end = edge.Upward != neighbour.Upward ? neighbour.OutputEnd.Opposite() : neighbour.OutputEnd;
						end.SetVisible(edge.DrawInside);
					}
					else {
						// Otherwise a new chain starts at the current point. It is marked open
						// when it starts part way along the edge, or when the neighbour keeps the
						// same direction.
						PolylineChain chain = new PolylineChain(nextChainId++, edge.Source.IsClosed);
						chain.Node = outputPolylines.AddLast(chain);
						end = edge.Upward ? new TailEnd(chain) : new HeadEnd(chain);
						end.AddPoint(edge.GetPointAt(sweepX, sweepY), edge.DrawInside, false);
						if (edge.Bottom.X != sweepX || edge.Bottom.Y != sweepY ||
							(neighbour != null && neighbour.Upward == edge.Upward)) {
							chain.Closed = false;
						}
					}
					edge.OutputEnd = end;
					if (!edge.Inside && !edge.IsClip) {
						clipped = true;
					}
				}
				else if (edge.Inside != wasInside) {
					edge.AddPoint(edge.GetPointAt(sweepX, sweepY), edge.DrawInside, true);
					if (!edge.IsClip) {
						clipped = true;
					}
				}
				// Non-coincident edges clear lastContributingEdge, so it only ever refers to the
				// edge directly left of a coincident one.
				if (!edge.Coincident) {
					lastContributingEdge = null;
				}
			}

			/// <summary>
			/// A polyline edge lying exactly on a clip edge counts as inside when that clip edge
			/// has a nonzero Side, that is, when it bounds the clip region.
			/// </summary>
			private bool IsEdgeInside(ClipEdge edge) {
				if (insideBefore) {
					return true;
				}
				if (edge.Coincident && lastContributingEdge != null && lastContributingEdge.IsClip) {
					return lastContributingEdge.Side != 0;
				}
				return false;
			}

			/// <summary>
			/// A sloped edge goes into nextActiveEdges from index, before the first edge that
			/// IsRightOfAtSamePoint puts to its right, and its top height becomes a scanline. A
			/// horizontal edge goes into horizontalEdges, at -index when index is negative and
			/// otherwise before the first edge right of it, and gets a PositionEvent at its right
			/// end. Its return value -position-2 is always -2 or less, so callers can tell a
			/// horizontal insert, and adding 1 keeps the value negative.
			/// </summary>
			private int InsertEdge(int index, ClipEdge edge) {
				edge.Coincident = false;
				if (edge.IsHorizontal) {
					int position;
					if (index < 0) {
						position = -index;
						horizontalEdges.Insert(position, edge);
					}
					else {
						position = int.MinValue;
						bool inserted = false;
						for (int i = 0; i < horizontalEdges.Count; i++) {
							if (horizontalEdges[i].IsRightOfCoincident(clipOperation, edge)) {
								inserted = true;
								horizontalEdges.Insert(i, edge);
								position = i;
								break;
							}
						}
						if (!inserted) {
							position = horizontalEdges.Count;
							horizontalEdges.Insert(position, edge);
						}
					}
					if (edge.Source.IsPolyline) {
						horizontalPolylineCount++;
					}
					events.AddIfAbsent(new PositionEvent(edge.Top.X));
					return -position - 2;
				}
				edge.CurrentX = edge.Bottom.X;
				bool found = false;
				int result = -1;
				int count = nextActiveEdges.Count;
				if (index < 0) {
					index = 0;
				}
				for (int i = index; i < count; i++) {
					if (nextActiveEdges[i].IsRightOfAtSamePoint(clipOperation, edge)) {
						result = i;
						nextActiveEdges.Insert(result, edge);
						found = true;
						break;
					}
				}
				if (!found) {
					result = count;
					nextActiveEdges.Add(edge);
				}
				scanlines.AddIfAbsent(edge.Top.Y);
				return result;
			}

			/// <summary>
			/// An edge records the windings to its left: Winding for its own source, OtherWinding
			/// for the other source. In NonZero mode an upward edge subtracts 1 and a downward edge
			/// adds 1; even-odd toggles between 0 and 1. Polyline edges only set insideAfter and
			/// change no winding.
			/// </summary>
			private void UpdateWinding(ClipEdge edge) {
				insideBefore = insideAfter;
				if (edge.IsClip) {
					insideAfter = InsideSubject;
					UpdateSide(edge);
					if (polygonFillMode != PolygonFillMode.NonZero) {
						clipWinding = 1 - clipWinding;
						return;
					}
					edge.Winding = clipWinding;
					edge.OtherWinding = subjectWinding;
					if (edge.Upward) {
						clipWinding--;
						return;
					}
					clipWinding++;
					return;
				}
				insideAfter = InsideClip;
				if (edge.Source.IsPolygon) {
					UpdateSide(edge);
					if (polygonFillMode != PolygonFillMode.NonZero) {
						subjectWinding = 1 - subjectWinding;
						return;
					}
					edge.Winding = subjectWinding;
					edge.OtherWinding = clipWinding;
					if (edge.Upward) {
						subjectWinding--;
						return;
					}
					subjectWinding++;
				}
			}

			private void ProcessIntersections() {
				FindIntersections();
				HandleIntersections();
			}

			/// <summary>
			/// Recomputes each active edge's x at the new scanline and insertion-sorts the edges.
			/// An edge that must pass to the left of an earlier edge crossed it between the two
			/// heights, and the crossing is computed unless both edges are polylines. Neighbours of
			/// one ring or line (Next links) are kept in order, since they meet only at their
			/// shared vertex.
			/// </summary>
			private void FindIntersections() {
				nextActiveEdges.Clear();
				intersections.Clear();
				for (int index = 0; index < activeEdges.Count; index++) {
					ClipEdge edge = activeEdges[index];
					edge.UpdateCurrentX(sweepY);
					bool inserted = false;
					for (int otherIndex = nextActiveEdges.Count - 1; otherIndex >= 0; otherIndex--) {
						ClipEdge other = nextActiveEdges[otherIndex];
						if (edge.IsRightOfOrTouching(other) || edge.Next == other || other.Next == edge) {
							nextActiveEdges.Insert(otherIndex + 1, edge);
							inserted = true;
							break;
						}
						if (!edge.Source.IsPolygon && !other.Source.IsPolygon) {
							continue;
						}
						Segment2D segment = edge.ToSegment2D();
						Segment2D otherSegment = other.ToSegment2D();
						double[] parameters;
						double[] otherParameters;
						if (Segment2D.GetIntersectionParameters(segment, otherSegment, out parameters, out otherParameters)) {
							if (parameters.Length == 1) {
								double p = parameters[0];
								double q = otherParameters[0];
								// A single parameter pair inside both segments is a real crossing.
								// Its z comes from the polyline edge when one is involved,
								// otherwise from edge, interpolated with that edge's parameter.
								// Parameters outside [0,1], or an overlap, go to
								// HandleNonCrossing.
								if (p >= 0d && p <= 1d && q >= 0d && q <= 1d) {
									if (other.Source.IsPolyline) {
										Point3D otherPoint = new Point3D(otherSegment.Start + q * otherSegment.GetDelta(),
											other.Bottom.Z + q * (other.Top.Z - other.Bottom.Z));
										intersections.Add(new Intersection(edge, other, index, otherIndex, otherPoint));
										continue;
									}
									Point3D point = new Point3D(segment.Start + p * segment.GetDelta(),
										edge.Bottom.Z + p * (edge.Top.Z - edge.Bottom.Z));
									intersections.Add(new Intersection(edge, other, index, otherIndex, point));
									continue;
								}
								HandleNonCrossing(edge, other);
							}
							else {
								HandleNonCrossing(edge, other);
							}
						}
					}
					// An edge left of every edge placed so far goes to the front.
					if (!inserted) {
						nextActiveEdges.Insert(0, edge);
					}
				}
				// Sorting puts the crossings in bottom-to-top order, so HandleIntersections
				// applies them in sequence.
				intersections.Sort(intersectionComparer);
				List<ClipEdge> swap = activeEdges;
				activeEdges = nextActiveEdges;
				nextActiveEdges = swap;
			}

			private void HandleIntersections() {
				if (intersections.Count == 0) {
					return;
				}
				foreach (Intersection intersection in intersections) {
					ClipEdge edge1 = intersection.Edge1;
					ClipEdge edge2 = intersection.Edge2;
					Point3D point = intersection.Point;
					// For two polygon edges, the crossing type follows from their Sides and
					// sources through the clip operation. In NonZero mode a same-source crossing
					// is always LeftAndRight, and a mixed crossing where either Side is 0 only
					// exchanges windings.
					if (edge1.Source.IsPolygon && edge2.Source.IsPolygon) {
						GarlaviaIntersectionType type;
						if (polygonFillMode == PolygonFillMode.NonZero) {
							if (edge1.IsClip == edge2.IsClip) {
								type = GarlaviaIntersectionType.LeftAndRightIntersection;
							}
							else if (edge1.Side == 0 || edge2.Side == 0) {
								type = GarlaviaIntersectionType.None;
								ExchangeWinding(edge1, edge2);
							}
							else {
								type = intersection.GetIntersectionType(clipOperation);
							}
						}
						else {
							type = intersection.GetIntersectionType(clipOperation);
						}
						switch (type) {
							case GarlaviaIntersectionType.LeftAndRightIntersection:
								// With ends on both edges, a tail on edge1 means two chain ends
								// meet: they are closed at the point, and a new polygon may start
								// there. Otherwise the point is added to both ends and the ends
								// are swapped.
								if (edge2.OutputEnd != null && edge1.OutputEnd != null) {
									if (edge1.OutputEnd.IsTail) {
										CloseAt(edge2, edge2.OutputEnd, edge1, point);
										if (polygonFillMode != PolygonFillMode.NonZero) {
											if (edge1.IsClip == edge2.IsClip) {
												edge1.SwapSides(edge2);
											}
											StartPolygonAt(edge1, edge2, point);
										}
										else {
											ExchangeWinding(edge1, edge2);
											if (edge1.Side != 0 && clipOperation.IsEdgeContributingFillModeNonZero(
												edge1.InsideOther ^ (edge1.IsClip ? reverseSubjectRegion : reverseClipRegion))) {
												StartPolygonAt(edge1, edge2, point);
											}
											else {
												edge1.OutputEnd = null;
												edge2.OutputEnd = null;
											}
										}
									}
									else if (polygonFillMode != PolygonFillMode.NonZero) {
										edge1.OutputEnd.AddIntersection(point);
										edge2.OutputEnd.AddIntersection(point);
										edge1.SwapOutputEnds(edge2);
										if (edge1.IsClip == edge2.IsClip) {
											edge1.SwapSides(edge2);
										}
									}
									else {
										ExchangeWinding(edge1, edge2);
										if (edge1.Side != 0 && clipOperation.IsEdgeContributingFillModeNonZero(
											edge1.InsideOther ^ (edge1.IsClip ? reverseSubjectRegion : reverseClipRegion))) {
											edge1.OutputEnd.AddIntersection(point);
											edge2.OutputEnd.AddIntersection(point);
											edge1.SwapOutputEnds(edge2);
										}
										else {
											CloseAt(edge2, edge2.OutputEnd, edge1, point);
										}
									}
								}
								else if (edge1.OutputEnd == null && edge2.OutputEnd == null) {
									if (polygonFillMode != PolygonFillMode.NonZero) {
										if (edge1.IsClip == edge2.IsClip) {
											edge1.SwapSides(edge2);
										}
									}
									else {
										ExchangeWinding(edge1, edge2);
										bool inside = edge1.InsideOther ^ (edge1.IsClip ? reverseSubjectRegion : reverseClipRegion);
										if (edge1.Side != 0 && clipOperation.IsEdgeContributingFillModeNonZero(inside)) {
											PolygonChain chain = CreatePolygonChain();
											StartPolygon(chain, edge1, edge2, inside);
											edge2.AddPoint(point, true, true);
										}
									}
								}
								else {
									CrossEdges(edge1, edge2, point);
								}
								break;
							case GarlaviaIntersectionType.LocalMaximum:
								CloseAt(edge2, edge2.OutputEnd, edge1, point);
								if (polygonFillMode == PolygonFillMode.NonZero) {
									ExchangeWinding(edge1, edge2);
								}
								break;
							case GarlaviaIntersectionType.LeftIntersection:
								edge1.OutputEnd.AddIntersection(point);
								edge1.SwapOutputEnds(edge2);
								if (polygonFillMode == PolygonFillMode.NonZero) {
									ExchangeWinding(edge1, edge2);
								}
								break;
							case GarlaviaIntersectionType.RightIntersection:
								edge2.OutputEnd.AddIntersection(point);
								edge1.SwapOutputEnds(edge2);
								if (polygonFillMode == PolygonFillMode.NonZero) {
									ExchangeWinding(edge1, edge2);
								}
								break;
							case GarlaviaIntersectionType.LocalMinimum:
								if (polygonFillMode == PolygonFillMode.NonZero) {
									ExchangeWinding(edge1, edge2);
								}
								CreatePolygonAt(edge1, edge2, (Point2D)point);
								break;
							default:
								break;
						}
					}
					else if (edge1.Source.IsPolyline) {
						CrossPolyline(intersection, edge1, edge2, 2);
					}
					else {
						CrossPolyline(intersection, edge2, edge1, 1);
					}
					// A subject edge left without an output end means that part of it is dropped.
					if (!edge1.IsClip && edge1.OutputEnd == null) {
						clipped = true;
					}
					if (!edge2.IsClip && edge2.OutputEnd == null) {
						clipped = true;
					}
				}
			}

			/// <summary>
			/// Which of the two edges holds the head and which the tail depends on the output side
			/// the operation reports for the right edge's Side.
			/// </summary>
			public void StartPolygon(PolygonChain chain, ClipEdge left, ClipEdge right, bool inside) {
				if (clipOperation.GetOutputPolygonSide(right.Side, inside) != 2) {
					right.OutputEnd = new HeadEnd(chain);
					left.OutputEnd = new TailEnd(chain);
					return;
				}
				right.OutputEnd = new TailEnd(chain);
				left.OutputEnd = new HeadEnd(chain);
			}

			private void StartPolygonAt(ClipEdge left, ClipEdge right, Point3D point) {
				PolygonChain chain = CreatePolygonChain();
				left.OutputEnd = new HeadEnd(chain);
				right.OutputEnd = new TailEnd(chain);
				left.OutputEnd.AddIntersection(point);
			}

			/// <summary>
			/// A polygon edge with Side 0 bounds nothing and is ignored. Otherwise the crossing
			/// point is added with the visibility of the stretch that follows it: visible when
			/// entering, hidden when leaving, and flagged as a clip intersection.
			/// </summary>
			private void CrossPolyline(Intersection intersection, ClipEdge polylineEdge, ClipEdge polygonEdge, int enteringSide) {
				if (polygonEdge.Side != 0) {
					if (polygonEdge.Side == enteringSide) {
						polylineEdge.AddPoint(intersection.Point, true, true);
						polylineEdge.Inside = true;
					}
					else {
						polylineEdge.AddPoint(intersection.Point, false, true);
						polylineEdge.Inside = false;
					}
					clipped = true;
				}
			}

			public PolygonChain CreatePolygonAt(ClipEdge left, ClipEdge right, Point2D point) {
				PolygonChain chain = CreatePolygonChain();
				chain.AppendPoint(point, true, false);
				StartPolygon(chain, left, right, left.IsClip ? InsideSubject : InsideClip);
				return chain;
			}

			/// <summary>
			/// Splices otherEnd's chain into end's chain, before its head when end is a head and
			/// after its tail otherwise. chain then holds all the points, and its Count absorbs the
			/// other chain's.
			/// </summary>
			public void AppendChain(ClipEdge edge, ChainEnd end, ClipEdge other, ChainEnd otherEnd) {
				OutputChain chain = end.Chain;
				OutputChain otherChain = otherEnd.Chain;
				if (end.IsHead) {
					otherChain.Tail.Next = chain.Head;
					chain.Head = otherChain.Head;
				}
				else {
					chain.Tail.Next = otherChain.Head;
					chain.Tail = otherChain.Tail;
				}
				chain.Count += otherChain.Count;
			}

			/// <summary>
			/// Joins two polyline chains where they meet at a top vertex. For an upward edge the
			/// other chain follows chain's tail; otherwise it is put before chain's head. One copy
			/// of the meeting point is dropped when both copies match in position and visibility.
			/// The result stays closed only if both chains were closed.
			/// </summary>
			public void JoinPolylineChains(ClipEdge edge, ClipEdge other) {
				PolylineChain chain = (PolylineChain)edge.OutputEnd.Chain;
				PolylineChain otherChain = (PolylineChain)other.OutputEnd.Chain;
				if (edge.Upward) {
					if (chain.Tail.Point == otherChain.Head.Point && chain.Tail.Visible == otherChain.Head.Visible) {
						otherChain.RemoveHead();
					}
					chain.Tail.Next = otherChain.Head;
					chain.Tail = otherChain.Tail;
				}
				else {
					if (chain.Head.Point == otherChain.Tail.Point && chain.Head.Visible == otherChain.Tail.Visible) {
						chain.RemoveHead();
					}
					otherChain.Tail.Next = chain.Head;
					chain.Head = otherChain.Head;
					chain.HeadVisible = otherChain.HeadVisible;
				}
				chain.Count += otherChain.Count;
				if (!otherChain.Closed) {
					chain.Closed = false;
				}
				UpdateChainEdges(edge, other, chain, otherChain);
			}

			/// <summary>
			/// The edge at the absorbed chain's far end inherits edge's output end, and other gets
			/// the opposite end. This throws when edge is at neither end of chain.
			/// </summary>
			private static void UpdateChainEdges(ClipEdge edge, ClipEdge other, OutputChain chain, OutputChain otherChain) {
				ClipEdge otherEnd = otherChain.GetOtherEdge(other);
				if (chain.FirstEdge == edge) {
					chain.FirstEdge = otherEnd;
				}
				else if (chain.LastEdge == edge) {
					chain.LastEdge = otherEnd;
				}
				else {
					throw new Exception(StringTable.GetString(4325));
				}
				if (otherEnd != null) {
					otherEnd.ReplaceOutputEnd(edge.OutputEnd);
				}
				other.ReplaceOutputEnd(edge.OutputEnd.Opposite());
			}

			private static void SetOtherEdgeEnd(ClipEdge edge, OutputChain chain, ChainEnd end) {
				ClipEdge otherEdge = chain.GetOtherEdge(edge);
				if (otherEdge != null) {
					otherEdge.OutputEnd = end;
				}
			}

			public void CloseAtSweepPoint(ClipEdge edge, ChainEnd end, ClipEdge other) {
				end.AddPoint(new Point2D(sweepX, sweepY), true, false);
				MergeEnds(edge, end, other);
			}

			/// <summary>
			/// The point is added only when neither end already ends there, so no duplicate vertex
			/// appears.
			/// </summary>
			public void CloseAt(ClipEdge edge, ChainEnd end, ClipEdge other, Point3D point) {
				if (!end.EndsAt(point) && !other.OutputEnd.EndsAt(point)) {
					end.AddPoint(point, false, false);
				}
				MergeEnds(edge, end, other);
			}

			/// <summary>
			/// Different chains are appended, and the far edge of the absorbed chain is pointed at
			/// the merged end. The same chain means a ring is complete, so it goes to
			/// finishedChains. Both edges lose their ends in either case.
			/// </summary>
			private void MergeEnds(ClipEdge edge, ChainEnd end, ClipEdge other) {
				if (end != null && other.OutputEnd != null) {
					if (end.Chain != other.OutputEnd.Chain) {
						OutputChain otherChain = other.OutputEnd.Chain;
						AppendChain(edge, end, other, other.OutputEnd);
						SetOtherEdgeEnd(other, otherChain, end);
					}
					else {
						AddFinishedChain(end.Chain);
					}
				}
				edge.OutputEnd = null;
				other.OutputEnd = null;
			}

			private void MergeEndsAt(ClipEdge edge, ChainEnd end, ClipEdge other, ChainEnd otherEnd, Point2D point) {
				if (!end.EndsAt(point) && !otherEnd.EndsAt(point)) {
					end.AddPoint(point, true, false);
				}
				if (end.Chain == otherEnd.Chain) {
					AddFinishedChain(end.Chain);
					return;
				}
				OutputChain otherChain = otherEnd.Chain;
				AppendChain(edge, end, other, otherEnd);
				SetOtherEdgeEnd(other, otherChain, end);
			}

			/// <summary>
			/// A horizontal successor is searched leftward from index (callers pass the last slot)
			/// and inserted after the first edge it lies right of; the method then returns -1. A
			/// sloped successor goes in through InsertActiveEdge, with its top height scheduled as
			/// a scanline.
			/// </summary>
			internal int InsertSuccessorEdge(ClipEdge edge, int index) {
				if (edge.IsHorizontal) {
					bool inserted = false;
					for (int i = index; i >= 0; i--) {
						ClipEdge other = horizontalEdges[i];
						if (edge.IsRightOfCoincident(clipOperation, other)) {
							inserted = true;
							horizontalEdges.Insert(i + 1, edge);
							break;
						}
					}
					if (!inserted) {
						horizontalEdges.Insert(0, edge);
					}
					if (edge.Source.IsPolyline) {
						horizontalPolylineCount++;
					}
					events.AddIfAbsent(new PositionEvent(edge.Top.X));
					if (edge.IsClip) {
						horizontalClipCount++;
					}
					return -1;
				}
				edge.CurrentX = edge.Bottom.X;
				int result = InsertActiveEdge(edge);
				scanlines.AddIfAbsent(edge.Top.Y);
				return result;
			}

			/// <summary>
			/// Example in NonZero mode: windings 1, -1 or 2 are inside and 0 is outside, with
			/// reverseClipRegion flipping the result. Even-odd mode tests parity, because any
			/// reversal is already in the initial winding.
			/// </summary>
			private bool InsideClip {
				get {
					if (polygonFillMode != PolygonFillMode.NonZero) {
						return (clipWinding & 1) != 0;
					}
					return (clipWinding != 0) ^ reverseClipRegion;
				}
			}

			private bool InsideSubject {
				get {
					if (polygonFillMode != PolygonFillMode.NonZero) {
						return (subjectWinding & 1) != 0;
					}
					return (subjectWinding != 0) ^ reverseSubjectRegion;
				}
			}

			/// <summary>
			/// Searches from the right end only down to groupStart, so the edge is placed among the
			/// edges of the current x group; with nothing to its left there, it goes to groupStart.
			/// </summary>
			internal int InsertActiveEdge(ClipEdge edge) {
				edge.Coincident = false;
				bool inserted = false;
				int result = -1;
				for (int index = nextActiveEdges.Count - 1; index >= groupStart; index--) {
					ClipEdge other = nextActiveEdges[index];
					if (edge.IsRightOf(clipOperation, other)) {
						result = index + 1;
						nextActiveEdges.Insert(result, edge);
						inserted = true;
						break;
					}
				}
				if (!inserted) {
					result = groupStart;
					nextActiveEdges.Insert(groupStart, edge);
				}
				return result;
			}

			/// <summary>
			/// Touching or overlapping polygon edges still swap order, so their ends are dropped
			/// and their sides or windings follow the new order.
			/// </summary>
			protected virtual void HandleNonCrossing(ClipEdge edge, ClipEdge other) {
				edge.OutputEnd = null;
				other.OutputEnd = null;
				if (polygonFillMode != PolygonFillMode.NonZero) {
					FlipSidesIfSameSource(edge, other);
					return;
				}
				ExchangeWinding(edge, other);
			}

			/// <summary>
			/// Sides are recorded before the winding exchange. If either edge has Side 0 both
			/// before and after it, the crossing changes no boundary. Otherwise the point is added
			/// to whichever edge holds an end, and the ends are swapped.
			/// </summary>
			private void CrossEdges(ClipEdge edge, ClipEdge other, Point3D point) {
				byte side = edge.Side;
				byte otherSide = other.Side;
				ExchangeWinding(edge, other);
				if (side == 0 && edge.Side == 0) {
					return;
				}
				if (otherSide == 0 && other.Side == 0) {
					return;
				}
				if (edge.OutputEnd != null) {
					edge.OutputEnd.AddIntersection(point);
				}
				else {
					other.OutputEnd.AddIntersection(point);
				}
				edge.SwapOutputEnds(other);
			}

			/// <summary>
			/// Run when two edges swap order. Example, same source: other.Winding 0 and an upward
			/// edge give edge.Winding 0 and other.Winding -1, so each keeps the winding to its new
			/// left. For mixed sources only OtherWinding is exchanged, in the same way.
			/// </summary>
			private void ExchangeWinding(ClipEdge edge, ClipEdge other) {
				if (edge.IsClip == other.IsClip) {
					bool reversed = edge.IsClip ? reverseClipRegion : reverseSubjectRegion;
					edge.Winding = other.Winding;
					edge.SetSideNonZero(edge.Winding, reversed);
					other.Winding = edge.Winding;
					if (edge.Upward) {
						other.Winding--;
					}
					else {
						other.Winding++;
					}
					other.SetSideNonZero(other.Winding, reversed);
					return;
				}
				edge.OtherWinding = other.Winding;
				other.OtherWinding = edge.Winding;
				if (edge.Upward) {
					other.OtherWinding--;
					return;
				}
				other.OtherWinding++;
			}

			private void FlipSidesIfSameSource(ClipEdge edge, ClipEdge other) {
				if (HaveSameSource(edge, other)) {
					edge.FlipSide();
					other.FlipSide();
				}
			}

			/// <summary>
			/// Sources are compared by IsClip alone.
			/// </summary>
			public bool HaveSameSource(ClipEdge edge, ClipEdge other) {
				return edge.IsClip == other.IsClip;
			}

			internal PolygonChain CreatePolygonChain() {
				return new PolygonChain(nextChainId++);
			}

			internal void AddFinishedChain(OutputChain chain) {
				finishedChains.Add(chain);
			}

			internal void AddSweepPoint(ClipEdge edge) {
				edge.AddPoint(new Point2D(sweepX, sweepY), true, false);
			}

			internal void AddPoint(ClipEdge edge, Point2D point) {
				edge.AddPoint(point, true, false);
			}
		}

		/// <summary>
		/// Clipper that additionally passes polyline points over degenerate edges.
		/// </summary>
		internal class ClipperImpl : ClipperBase {
			public ClipperImpl(IGarlaviaClipOperation clipOperation, PolygonFillMode polygonFillMode,
				bool reverseClipRegion) : base(clipOperation, polygonFillMode, reverseClipRegion) {
			}

			/// <summary>
			/// For polyline edges ending on this scanline, any zero-length successors are consumed
			/// first. Their bottom points, which carry the z changes, are added to the chain, and
			/// each successor takes over the Side and output end. The last of them replaces the
			/// edge in the active list, so the base pass meets it with Top.Y equal to sweepY and
			/// moves on to its successor.
			/// </summary>
			protected override void ProcessScanline() {
				int count = activeEdges.Count;
				for (int index = 0; index < count; index++) {
					ClipEdge edge = activeEdges[index];
					if (edge.Source.IsPolyline && edge.Top.Y == sweepY) {
						ClipEdge successor = edge.Successor;
						bool drawInside = edge.DrawInside;
						while (successor != null && successor.IsDegenerate) {
							edge.AddPoint(successor.Bottom, drawInside, false);
							successor.Side = edge.Side;
							successor.OutputEnd = edge.OutputEnd;
							successor.CurrentX = successor.Bottom.X;
							activeEdges[index] = successor;
							successor = successor.Successor;
						}
					}
				}
				base.ProcessScanline();
			}

			/// <summary>
			/// Does the same as ProcessScanline for horizontal polyline edges whose right end has
			/// been reached.
			/// </summary>
			internal override void ProcessHorizontalEdges() {
				for (int index = 0; index < horizontalEdges.Count; index++) {
					ClipEdge edge = horizontalEdges[index];
					if (edge.Source.IsPolyline && edge.Top.X <= sweepX) {
						ClipEdge successor = edge.Successor;
						bool drawInside = edge.DrawInside;
						while (successor != null && successor.IsDegenerate) {
							edge.AddPoint(successor.Bottom, drawInside, false);
							successor.Side = edge.Side;
							successor.OutputEnd = edge.OutputEnd;
							successor.CurrentX = successor.Bottom.X;
							horizontalEdges[index] = successor;
							successor = successor.Successor;
						}
					}
				}
				base.ProcessHorizontalEdges();
			}

			/// <summary>
			/// Two polygon edges keep the base handling. A polygon edge with a polyline edge is
			/// treated as a touch at the sweep position.
			/// </summary>
			protected override void HandleNonCrossing(ClipEdge edge, ClipEdge other) {
				if (edge.Source.IsPolygon && other.Source.IsPolygon) {
					base.HandleNonCrossing(edge, other);
					return;
				}
				HandlePolylineTouch(edge, other);
			}

			private void HandlePolylineTouch(ClipEdge edge, ClipEdge other) {
				// Two polyline edges never affect each other.
				if (!edge.Source.IsPolygon && !other.Source.IsPolygon) {
					return;
				}
				if (edge.Source.IsPolygon) {
					MarkPolylineCrossing(other, edge, 1);
					return;
				}
				MarkPolylineCrossing(edge, other, 2);
			}

			/// <summary>
			/// Works like CrossPolyline but places the point on the polyline edge at the current
			/// sweep position.
			/// </summary>
			private void MarkPolylineCrossing(ClipEdge polylineEdge, ClipEdge polygonEdge, byte enteringSide) {
				if (polygonEdge.Side != 0) {
					if (polygonEdge.Side == enteringSide) {
						polylineEdge.AddPoint(polylineEdge.GetPointAt(sweepX, sweepY), true, true);
						polylineEdge.Inside = true;
					}
					else {
						polylineEdge.AddPoint(polylineEdge.GetPointAt(sweepX, sweepY), false, true);
						polylineEdge.Inside = false;
					}
					clipped = true;
				}
			}
		}

		/// <summary>
		/// Push appends without searching; the code here uses it only on an emptied list.
		/// </summary>
		internal class PushList<T> : List<T> {
			public void Push(T item) {
				base.Add(item);
			}
		}

		/// <summary>
		/// Scanline y-coordinates, sorted descending so that the lowest is popped first.
		/// </summary>
		internal class ScanlineList : PushList<double> {
			/// <summary>
			/// Throws when the height is already present; AddIfAbsent ignores it instead.
			/// </summary>
			public void AddNew(double y) {
				int index = FindInsertIndex(y);
				if (index < 0) {
					throw new Exception(StringTable.GetString(4284));
				}
				Insert(index, y);
			}

			public void AddIfAbsent(double y) {
				int index = FindInsertIndex(y);
				if (index >= 0) {
					Insert(index, y);
				}
			}

			/// <summary>
			/// Binary search over the descending list. Example: list [5,3,1] and y 2 return index
			/// 2, giving [5,3,2,1]; an exact match returns -1.
			/// </summary>
			private int FindInsertIndex(double y) {
				int low = 0;
				int high = Count - 1;
				while (low <= high) {
					int middle = low + ((high - low) >> 1);
					double value = this[middle];
					if (y > value) {
						high = middle - 1;
					}
					else if (y < value) {
						low = middle + 1;
					}
					else {
						return -1;
					}
				}
				return low;
			}

			/// <summary>
			/// The smallest height sits at the end, so popping from there yields heights in rising
			/// order.
			/// </summary>
			public double? Pop() {
				int count = Count;
				if (count == 0) {
					return null;
				}
				count--;
				double y = this[count];
				RemoveAt(count);
				return y;
			}
		}

		/// <summary>
		/// Sweep events of the current scanline, sorted descending so that the leftmost is popped first.
		/// </summary>
		internal class EventList : PushList<SweepEvent> {
			public void AddNew(SweepEvent sweepEvent) {
				int index = FindInsertIndex(sweepEvent);
				if (index < 0) {
					throw new Exception(StringTable.GetString(4266));
				}
				Insert(index, sweepEvent);
			}

			public void AddIfAbsent(SweepEvent sweepEvent) {
				int index = FindInsertIndex(sweepEvent);
				if (index >= 0) {
					Insert(index, sweepEvent);
				}
			}

			/// <summary>
			/// Ties on x are broken by Priority; equal x and equal Priority return -1, so AddNew
			/// throws and AddIfAbsent skips.
			/// </summary>
			private int FindInsertIndex(SweepEvent sweepEvent) {
				int low = 0;
				int high = Count - 1;
				double x = sweepEvent.X;
				while (low <= high) {
					int middle = low + ((high - low) >> 1);
					SweepEvent other = this[middle];
					double otherX = other.X;
					if (x > otherX) {
						high = middle - 1;
					}
					else if (x < otherX) {
						low = middle + 1;
					}
					else {
						int priority = sweepEvent.Priority;
						int otherPriority = other.Priority;
						if (priority > otherPriority) {
							high = middle - 1;
						}
						else if (priority < otherPriority) {
							low = middle + 1;
						}
						else {
							return -1;
						}
					}
				}
				return low;
			}

			public SweepEvent Pop() {
				int count = Count;
				if (count == 0) {
					return null;
				}
				count--;
				SweepEvent sweepEvent = this[count];
				RemoveAt(count);
				return sweepEvent;
			}
		}

		/// <summary>
		/// An edge of a clip polygon or subject polyline; <see cref="Bottom"/> is always the lower end.
		/// </summary>
		internal class ClipEdge {
			public EdgeSource Source;
			private ChainEnd outputEnd;
			public Point3D Bottom;
			public Point3D Top;
			public ClipEdge Previous;
			public ClipEdge Next;
			/// <summary>
			/// Next edge up the same monotone chain; null at a maximum or at the end of a line.
			/// </summary>
			public ClipEdge Successor;
			/// <summary>
			/// dx per unit of dy, used to find x at a given y; positive infinity for horizontal
			/// edges.
			/// </summary>
			private double inverseSlope;
			public double CurrentX;
			public bool Inside;
			/// <summary>
			/// For polygons, 1 means the region lies to the right of the edge, 2 to the left, and 0
			/// that the edge bounds nothing, as SetSide* assign them from the winding to the left.
			/// </summary>
			public byte Side;
			public bool Upward;
			public bool IsClip;
			/// <summary>
			/// Set on the right edge of a pair lying on top of each other.
			/// </summary>
			public bool Coincident;
			/// <summary>
			/// Windings to the left of the edge for its own source and for the other source,
			/// written by UpdateWinding and ExchangeWinding.
			/// </summary>
			public int Winding;
			public int OtherWinding;
			public bool Visible;

			public ClipEdge(EdgeSource source, bool clip, Point2D bottom, Point2D top, bool upward) {
				Source = source;
				IsClip = clip;
				Bottom = (Point3D)bottom;
				Top = (Point3D)top;
				Upward = upward;
				UpdateSlope();
			}

			public ClipEdge(EdgeSource source, bool clip, Point3D bottom, Point3D top, bool upward, bool visible) {
				Source = source;
				IsClip = clip;
				Bottom = bottom;
				Top = top;
				Upward = upward;
				Visible = visible;
				UpdateSlope();
			}

			/// <summary>
			/// The setter attaches the end to this edge, setting the chain's FirstEdge or LastEdge;
			/// ReplaceOutputEnd skips that step.
			/// </summary>
			public ChainEnd OutputEnd {
				get {
					return outputEnd;
				}
				set {
					outputEnd = value;
					if (outputEnd != null) {
						outputEnd.Attach(this);
					}
				}
			}

			public void ReplaceOutputEnd(ChainEnd end) {
				outputEnd = end;
			}

			/// <summary>
			/// In vertex order, an upward edge has its lower neighbour at Previous and a downward
			/// edge at Next; EdgeAbove is the reverse.
			/// </summary>
			public ClipEdge EdgeBelow {
				get {
					if (!Upward) {
						return Next;
					}
					return Previous;
				}
			}

			public ClipEdge EdgeAbove {
				get {
					if (!Upward) {
						return Previous;
					}
					return Next;
				}
			}

			public bool IsHorizontal {
				get {
					return Bottom.Y == Top.Y;
				}
			}

			public bool InsideOther {
				get {
					return OtherWinding != 0;
				}
			}

			private void UpdateSlope() {
				if (Bottom.Y != Top.Y) {
					inverseSlope = (Top.X - Bottom.X) / (Top.Y - Bottom.Y);
					return;
				}
				inverseSlope = double.PositiveInfinity;
			}

			/// <summary>
			/// Measured from Top, so the x of an edge whose top lies on the scanline equals Top.X
			/// exactly.
			/// </summary>
			public void UpdateCurrentX(double y) {
				CurrentX = Top.X + (y - Top.Y) * inverseSlope;
			}

			/// <summary>
			/// The parameter comes from y for steep edges (|inverseSlope| &lt; 1) and from x
			/// otherwise, whichever coordinate changes more. Example: Bottom (0,0,0) and Top
			/// (2,4,8) give inverseSlope 0.5; at y 1, t is 0.25 and z is 2.
			/// </summary>
			public Point3D GetPointAt(double x, double y) {
				double t;
				if (inverseSlope > -1d && inverseSlope < 1d) {
					t = (y - Bottom.Y) / (Top.Y - Bottom.Y);
				}
				else {
					t = (x - Bottom.X) / (Top.X - Bottom.X);
				}
				double z = t * (Top.Z - Bottom.Z) + Bottom.Z;
				return new Point3D(x, y, z);
			}

			public bool IsRightOf(IGarlaviaClipOperation clipOperation, ClipEdge other) {
				return CurrentX > other.CurrentX || CurrentX == other.CurrentX && IsRightOfAtSamePoint(clipOperation, other);
			}

			public Vector2D Direction {
				get {
					return new Vector2D(Top.X - Bottom.X, Top.Y - Bottom.Y);
				}
			}

			/// <summary>
			/// A polyline edge is drawn only when it is inside the clip region and its segment is
			/// not a Move.
			/// </summary>
			public bool DrawInside {
				get {
					return Inside && Visible;
				}
			}

			public bool IsRightOfAtSamePoint(IGarlaviaClipOperation clipOperation, ClipEdge other) {
				double crossProduct = Vector2D.CrossProduct(Direction, other.Direction);
				if (crossProduct > 0d) {
					return true;
				}
				if (crossProduct < 0d) {
					return false;
				}
				return IsRightOfCoincident(clipOperation, other);
			}

			/// <summary>
			/// Orders edges lying on top of each other: polylines go right of polygons, and subject
			/// polygons go left of clip polygons. Coincident is always set on whichever edge ends
			/// up on the right.
			/// </summary>
			public bool IsRightOfCoincident(IGarlaviaClipOperation clipOperation, ClipEdge other) {
				bool result = true;
				if (Source.IsPolygon) {
					if (other.Source.IsPolygon) {
						if (other.IsClip && !IsClip) {
							result = false;
							other.Coincident = true;
						}
						else {
							Coincident = true;
						}
					}
					else {
						result = false;
						other.Coincident = true;
					}
				}
				else {
					Coincident = true;
				}
				return result;
			}

			/// <summary>
			/// Edges with equal x and a shared bottom point count as already in order, so
			/// FindIntersections reports no crossing for them.
			/// </summary>
			public bool IsRightOfOrTouching(ClipEdge other) {
				if (CurrentX > other.CurrentX) {
					return true;
				}
				if (CurrentX != other.CurrentX) {
					return false;
				}
				if (Bottom.X == other.Bottom.X && Bottom.Y == other.Bottom.Y) {
					return true;
				}
				return Vector2D.CrossProduct(Direction, other.Direction) <= 0d;
			}

			public bool IsCounterClockwiseFrom(ClipEdge other) {
				return Vector2D.CrossProduct(Direction, other.Direction) > 0d;
			}

			public Segment2D ToSegment2D() {
				return new Segment2D(Bottom.X, Bottom.Y, Top.X, Top.Y);
			}

			public QUAVIRA.Math.Exact.Geometry.Segment2BR ToSegment2BR() {
				return new QUAVIRA.Math.Exact.Geometry.Segment2BR(Bottom.X, Bottom.Y, Top.X, Top.Y);
			}

			public void AddPoint(Point2D point, bool visible, bool clipIntersection) {
				outputEnd.AddPoint(point, visible, clipIntersection);
			}

			public void AddPoint(Point3D point, bool visible, bool clipIntersection) {
				outputEnd.AddPoint(point, visible, clipIntersection);
			}

			/// <summary>
			/// Both ends go through the property, so each one re-attaches to its new edge.
			/// </summary>
			public void SwapOutputEnds(ClipEdge other) {
				ChainEnd end = OutputEnd;
				OutputEnd = other.OutputEnd;
				other.OutputEnd = end;
			}

			public void SetSideEvenOdd(int winding, bool reversed) {
				if (winding == 0) {
					if (reversed) {
						Side = 2;
						return;
					}
					Side = 1;
					return;
				}
				if (reversed) {
					Side = 1;
					return;
				}
				Side = 2;
			}

			/// <summary>
			/// Side 2 only when winding goes from 1 to 0 on an upward edge or from -1 to 0 on a
			/// downward edge. Winding 0 on the left gives Side 1, and every other case (for example
			/// winding 2) leaves the edge with 0, since both sides are then inside.
			/// </summary>
			public void SetSideNonZero(int winding, bool reversed) {
				if (winding == 0) {
					if (reversed) {
						Side = 2;
						return;
					}
					Side = 1;
					return;
				}
				if (winding == 1 && Upward || winding == -1 && !Upward) {
					if (reversed) {
						Side = 1;
						return;
					}
					Side = 2;
					return;
				}
				Side = 0;
			}

			public void SwapSides(ClipEdge other) {
				byte side = Side;
				Side = other.Side;
				other.Side = side;
			}

			public void FlipSide() {
				Side = (byte)(3 - Side);
			}

			public override string ToString() {
				return string.Format(StringTable.GetString(4505),
					IsClip ? StringTable.GetString(4430) : StringTable.GetString(4437),
					Bottom,
					Top,
					Side == 0 ? StringTable.GetString(4352) : Side == 1 ? StringTable.GetString(4379) : StringTable.GetString(4373),
					CurrentX,
					OutputEnd == null ? StringTable.GetString(4360) : OutputEnd.ToString());
			}

			/// <summary>
			/// An edge from the previous scanline whose top lies on this scanline hands over to its
			/// successor, or finishes its polyline; any other edge is carried into nextActiveEdges.
			/// </summary>
			internal void ProcessEvent(ClipperBase clipper, int index) {
				UpdatePendingEnds(clipper);
				if (Top.Y == clipper.sweepY) {
					if (Successor != null) {
						PropagateSide();
						if (Source.IsPolyline) {
							AddPoint(Top, false, false);
						}
						clipper.InsertSuccessorEdge(Successor, clipper.horizontalEdges.Count - 1);
					}
					else if (Source.IsPolyline) {
						FinishPolyline(clipper);
					}
				}
				else {
					clipper.InsertActiveEdge(this);
				}
				if (IsClip) {
					clipper.insideClip = true;
				}
			}

			/// <summary>
			/// Only polygon edges with an output end take part; a tail end tries to close against a
			/// waiting head end.
			/// </summary>
			internal void UpdatePendingEnds(ClipperBase clipper) {
				if (Source.IsPolygon && OutputEnd != null) {
					if (OutputEnd.IsTail) {
						ConnectTailEnd(clipper);
						return;
					}
					RegisterHeadEnd(clipper);
				}
			}

			/// <summary>
			/// Records this edge's head end both as the maximum candidate and as the pending right
			/// end.
			/// </summary>
			public void RegisterHeadEnd(ClipperBase clipper) {
				clipper.maximumEdge = this;
				clipper.maximumEnd = OutputEnd;
				clipper.maximumPartner = null;
				clipper.pendingRightEdge = this;
				clipper.pendingRightEnd = OutputEnd;
			}

			/// <summary>
			/// A tail end arriving after a head end at the same point closes the two at the sweep
			/// point. Otherwise the first tail end is remembered as the pending left end.
			/// </summary>
			public void ConnectTailEnd(ClipperBase clipper) {
				if (clipper.maximumEdge != null) {
					ClipEdge headEdge = clipper.maximumEdge;
					ChainEnd headEnd = clipper.maximumEnd;
					clipper.CloseAtSweepPoint(headEdge, headEnd, this);
					clipper.pendingRightEdge = null;
					clipper.pendingRightEnd = null;
					clipper.maximumEdge = null;
					clipper.maximumPartner = null;
					return;
				}
				if (clipper.pendingLeftEdge == null) {
					clipper.pendingLeftEdge = this;
					clipper.pendingLeftEnd = OutputEnd;
				}
			}

			public void PropagateSide() {
				Successor.Side = Side;
			}

			/// <summary>
			/// At the top of a polyline edge with no successor, the edge above in vertex order is
			/// the other edge of a top vertex. When that edge belongs to another chain, the two
			/// chains are joined and the absorbed chain is dropped from outputPolylines. When it
			/// belongs to the same chain, only the edge holding its own chain end adds the top
			/// point, and only if it is not already there. Without a neighbour the line simply ends
			/// at Top.
			/// </summary>
			public void FinishPolyline(ClipperBase clipper) {
				if (OutputEnd != null) {
					ClipEdge neighbour = Upward ? Next : Previous;
					if (neighbour != null) {
						if (OutputEnd.Chain != neighbour.OutputEnd.Chain) {
							AddTopPoint(neighbour);
							PolylineChain neighbourChain = (PolylineChain)neighbour.OutputEnd.Chain;
							if (neighbourChain.Node != null && ((PolylineChain)OutputEnd.Chain).Node != null) {
								clipper.outputPolylines.Remove(neighbourChain.Node);
								neighbourChain.Node = null;
							}
							clipper.JoinPolylineChains(this, neighbour);
							return;
						}
						if (outputEnd.Edge != this) {
							return;
						}
						if (!neighbour.outputEnd.EndsAt(Top)) {
							AddTopPoint(neighbour);
						}
					}
					else {
						AddPoint(Top, DrawInside, false);
					}
				}
			}

			/// <summary>
			/// The top point goes onto whichever of the two edges extends the chain at that end, as
			/// a hidden point.
			/// </summary>
			private void AddTopPoint(ClipEdge neighbour) {
				(Upward ? neighbour : this).AddPoint(Top, false, false);
			}

			public bool IsDegenerate {
				get {
					return Bottom.X == Top.X && Bottom.Y == Top.Y;
				}
			}
		}

		/// <summary>
		/// Event at a point where edges start, linked from bottom to top.
		/// </summary>
		internal abstract class PointEvent : SweepEvent, IComparable<PointEvent> {
			public Point3D Point;
			public ClipEdge Edge1;
			public ClipEdge Edge2;
			/// <summary>
			/// Next event in sweep order, set by CreateSweepList.
			/// </summary>
			public PointEvent Next;
			public EdgeSource Source;

			public PointEvent(EdgeSource source, Point3D point) {
				Source = source;
				Point = point;
			}

			public PointEvent(EdgeSource source, Point3D point, ClipEdge edge1, ClipEdge edge2) {
				Source = source;
				Point = point;
				Edge1 = edge1;
				Edge2 = edge2;
			}

			public override double X {
				get {
					return Point.X;
				}
			}

			/// <summary>
			/// Point events run after clip edges with Side 1 and before position events and the
			/// other edges at the same x.
			/// </summary>
			public override int Priority {
				get {
					return -1;
				}
			}

			/// <summary>
			/// Orders by y, then x; events that carry edges come before edge-less point events at
			/// the same position.
			/// </summary>
			public int CompareTo(PointEvent other) {
				if (Point.Y < other.Point.Y) {
					return -1;
				}
				if (Point.Y > other.Point.Y) {
					return 1;
				}
				if (Point.X < other.Point.X) {
					return -1;
				}
				if (Point.X > other.Point.X) {
					return 1;
				}
				if (Edge1 != null && other.Edge1 == null) {
					return -1;
				}
				if (Edge1 == null && other.Edge1 != null) {
					return 1;
				}
				return 0;
			}

			/// <summary>
			/// Keeps only one pending point event in the sweep at a time: the next one joins the
			/// current event list when it has the same y, and otherwise only its height is
			/// scheduled.
			/// </summary>
			protected void ScheduleNext(ClipperBase clipper) {
				PointEvent next = Next;
				if (next != null) {
					if (next.Point.Y == Point.Y) {
						clipper.events.AddNew(next);
					}
					else {
						clipper.scanlines.AddIfAbsent(next.Point.Y);
					}
					clipper.nextPointEvent = next;
				}
			}

			public override string ToString() {
				return string.Format(StringTable.GetString(5844), Point, Edge1, Edge2);
			}
		}

		internal class LocalMinimumEvent : PointEvent {
			public LocalMinimumEvent(EdgeSource source, Point3D point, ClipEdge edge1, ClipEdge edge2) :
				base(source, point, edge1, edge2) {
			}

			public override void Process(ClipperBase clipper) {
				clipper.AddLocalMinimum(this);
				ScheduleNext(clipper);
			}
		}

		internal class PolylineMinimumEvent : PointEvent {
			public PolylineMinimumEvent(EdgeSource source, Point3D point) : base(source, point) {
			}

			public PolylineMinimumEvent(EdgeSource source, Point3D point, ClipEdge edge1, ClipEdge edge2) :
				base(source, point, edge1, edge2) {
			}

			public override void Process(ClipperBase clipper) {
				clipper.AddPolylineMinimum(this);
				ScheduleNext(clipper);
			}
		}

		/// <summary>
		/// One instance is shared by all the edges of one polygon or one polyline.
		/// </summary>
		internal abstract class EdgeSource {
			public abstract bool IsPolygon {
				get;
			}

			public abstract bool IsPolyline {
				get;
			}

			public abstract bool IsClosed {
				get;
			}
		}

		internal class PolygonEdgeSource : EdgeSource {
			public override bool IsPolygon {
				get {
					return true;
				}
			}

			public override bool IsPolyline {
				get {
					return false;
				}
			}

			public override bool IsClosed {
				get {
					return false;
				}
			}
		}

		internal class PolylineEdgeSource : EdgeSource {
			private bool closed;

			public PolylineEdgeSource(bool closed) {
				this.closed = closed;
			}

			public override bool IsPolygon {
				get {
					return false;
				}
			}

			public override bool IsPolyline {
				get {
					return true;
				}
			}

			public override bool IsClosed {
				get {
					return closed;
				}
			}
		}

		/// <summary>
		/// Linked list of output points, growing at both ends.
		/// </summary>
		internal class OutputChain {
			/// <summary>
			/// Taken from nextChainId, so chains are numbered in creation order.
			/// </summary>
			public int Id;
			/// <summary>
			/// Edges holding the head and tail of the chain, set through ChainEnd.Attach.
			/// </summary>
			public ClipEdge FirstEdge;
			public ClipEdge LastEdge;
			public ChainPoint Head;
			public ChainPoint Tail;
			public int Count;
			/// <summary>
			/// Visibility parked for the next point to be prepended.
			/// </summary>
			public bool HeadVisible;

			public OutputChain(int id) {
				Id = id;
			}

			public ChainPoint PrependPoint(Point2D point, bool visible, bool clipIntersection) {
				ChainPoint chainPoint = new ChainPoint((Point3D)point, visible, clipIntersection);
				if (Head == null) {
					Tail = chainPoint;
				}
				else {
					chainPoint.Next = Head;
				}
				Head = chainPoint;
				Count++;
				return chainPoint;
			}

			public ChainPoint AppendPoint(Point2D point, bool visible, bool clipIntersection) {
				ChainPoint chainPoint = new ChainPoint((Point3D)point, visible, clipIntersection);
				if (Tail == null) {
					Head = chainPoint;
				}
				else {
					Tail.Next = chainPoint;
				}
				Tail = chainPoint;
				Count++;
				return chainPoint;
			}

			/// <summary>
			/// The flag passed with a point describes the stretch above it, which in chain order
			/// starts at the next point to be prepended. The flag is therefore parked in
			/// HeadVisible, and the new point takes the flag parked by the previous call. The
			/// Point2D overload stores its flag directly.
			/// </summary>
			public ChainPoint PrependPoint(Point3D point, bool visible, bool clipIntersection) {
				ChainPoint chainPoint = new ChainPoint(point, HeadVisible, clipIntersection);
				HeadVisible = visible;
				if (Head == null) {
					Tail = chainPoint;
				}
				else {
					chainPoint.Next = Head;
				}
				Head = chainPoint;
				Count++;
				return chainPoint;
			}

			public ChainPoint AppendPoint(Point3D point, bool visible, bool clipIntersection) {
				ChainPoint chainPoint = new ChainPoint(point, visible, clipIntersection);
				if (Tail == null) {
					Head = chainPoint;
				}
				else {
					Tail.Next = chainPoint;
				}
				Tail = chainPoint;
				Count++;
				return chainPoint;
			}

			public void RemoveHead() {
				Head = Head.Next;
				Count--;
			}

			/// <summary>
			/// Throws when the edge is attached to neither end.
			/// </summary>
			public ClipEdge GetOtherEdge(ClipEdge edge) {
				if (FirstEdge == edge) {
					return LastEdge;
				}
				if (LastEdge == edge) {
					return FirstEdge;
				}
				throw new Exception();
			}

			public void CopyTo2D(IList<Point2D> points) {
				for (ChainPoint chainPoint = Head; chainPoint != null; chainPoint = chainPoint.Next) {
					points.Add((Point2D)chainPoint.Point);
				}
			}

			public void CopyTo3D(IList<Point3D> points) {
				for (ChainPoint chainPoint = Head; chainPoint != null; chainPoint = chainPoint.Next) {
					points.Add(chainPoint.Point);
				}
			}

			/// <summary>
			/// Visibility becomes Line or Move per point, and a closed chain whose last point
			/// repeats its first loses that copy.
			/// </summary>
			public void CopyTo(IList<Point3D> points, IList<ClipPointType> pointTypes, bool closed, out int visibleCount) {
				visibleCount = 0;
				for (ChainPoint chainPoint = Head; chainPoint != null; chainPoint = chainPoint.Next) {
					points.Add(chainPoint.Point);
					ClipPointType pointType = chainPoint.Visible ? ClipPointType.Line : ClipPointType.Move;
					if (chainPoint.Visible) {
						visibleCount++;
					}
					if (chainPoint.ClipIntersection) {
						pointType |= ClipPointType.IsClipIntersection;
					}
					pointTypes.Add(pointType);
				}
				if (closed && points.Count > 1) {
					if (points[0] == points[points.Count - 1]) {
						points.RemoveAt(points.Count - 1);
						pointTypes.RemoveAt(pointTypes.Count - 1);
					}
				}
			}

			public List<ChainPoint> GetPoints() {
				List<ChainPoint> points = new List<ChainPoint>(Count);
				for (ChainPoint chainPoint = Head; chainPoint != null; chainPoint = chainPoint.Next) {
					points.Add(chainPoint);
				}
				return points;
			}

			public override string ToString() {
				return string.Format(StringTable.GetString(5886), Id, Count);
			}

			/// <summary>
			/// Visible describes the segment from this point to the next one.
			/// </summary>
			internal class ChainPoint {
				public ChainPoint Next;
				public Point3D Point;
				public bool Visible;
				public bool ClipIntersection;

				public ChainPoint(Point3D point, bool visible, bool clipIntersection) {
					Point = point;
					Visible = visible;
					ClipIntersection = clipIntersection;
				}

				public override string ToString() {
					return $"{Point}{StringTable.GetString(4932)}{Visible}{StringTable.GetString(4984)}{ClipIntersection}";
				}
			}
		}

		internal class PolygonChain : OutputChain {
			public PolygonChain(int id) : base(id) {
			}

			public Polygon2D ToPolygon2D() {
				Polygon2D polygon = new Polygon2D(Count);
				CopyTo2D(polygon);
				return polygon;
			}
		}

		internal class PolylineChain : OutputChain {
			public bool Closed;
			/// <summary>
			/// List node in outputPolylines, cleared once this chain is absorbed into another so
			/// that it is not removed twice.
			/// </summary>
			public LinkedListNode<PolylineChain> Node;

			public PolylineChain(int id, bool closed) : base(id) {
				Closed = closed;
			}

			public Polyline2D ToPolyline2D() {
				Polyline2D polyline = new Polyline2D(Count, Closed);
				CopyTo2D(polyline);
				return polyline;
			}

			public Polyline3D ToPolyline3D() {
				Polyline3D polyline = new Polyline3D(Count, Closed);
				CopyTo3D(polyline);
				return polyline;
			}

			public ClippedPolyline3D ToClippedPolyline3D() {
				ClippedPolyline3D result = new ClippedPolyline3D();
				int visibleCount;
				result.Polyline = new Polyline3D(Count, Closed);
				CopyTo(result.Polyline, result.PointTypes, Closed, out visibleCount);
				int count = result.Polyline.Count;
				// An open line has one segment fewer than its points, and its last point starts none,
				// so that point's visibility is not counted. Example: 3 points whose first 2 are
				// visible gives Inside.
				if (!Closed) {
					count--;
					if (Tail.Visible) {
						visibleCount--;
					}
				}
				if (visibleCount >= count) {
					result.InsideTestResult = InsideTestResult.Inside;
				}
				else if (visibleCount == 0) {
					result.InsideTestResult = InsideTestResult.Outside;
				}
				else {
					result.InsideTestResult = InsideTestResult.BothSides;
				}
				// Every flag but IsClipIntersection is cleared on the final point of an open line.
				if (!result.Polyline.Closed) {
					ClipPointType lastType = result.PointTypes[result.PointTypes.Count - 1];
					result.PointTypes[result.PointTypes.Count - 1] = lastType & ClipPointType.IsClipIntersection;
				}
				return result;
			}
		}

		/// <summary>
		/// One end (head or tail) of an output chain, attached to an edge.
		/// </summary>
		internal abstract class ChainEnd {
			/// <summary>
			/// A HeadEnd adds points before Head and a TailEnd after Tail; Opposite creates a new
			/// end object for the other side each time.
			/// </summary>
			public OutputChain Chain;

			public abstract void AddPoint(Point2D point, bool visible, bool clipIntersection);
			public abstract void AddPoint(Point3D point, bool visible, bool clipIntersection);
			public abstract void SetVisible(bool visible);
			public abstract void AddIntersection(Point3D point);
			public abstract bool EndsAt(Point2D point);
			public abstract bool EndsAt(Point3D point);
			public abstract void Attach(ClipEdge edge);
			public abstract ChainEnd Opposite();

			public abstract bool IsHead {
				get;
			}

			public abstract bool IsTail {
				get;
			}

			public abstract ClipEdge Edge {
				get;
			}

			public abstract OutputChain.ChainPoint EndPoint {
				get;
			}

			public override string ToString() {
				return string.Format(StringTable.GetString(4184),
					IsHead ? StringTable.GetString(4166) : StringTable.GetString(4161), Chain);
			}
		}

		internal class HeadEnd : ChainEnd {
			public HeadEnd(OutputChain chain) {
				Chain = chain;
			}

			public override void AddPoint(Point2D point, bool visible, bool clipIntersection) {
				Chain.PrependPoint(point, visible, clipIntersection);
			}

			public override void AddPoint(Point3D point, bool visible, bool clipIntersection) {
				Chain.PrependPoint(point, visible, clipIntersection);
			}

			public override void SetVisible(bool visible) {
				Chain.HeadVisible = visible;
			}

			public override void AddIntersection(Point3D point) {
				throw new Exception(StringTable.GetString(4206));
			}

			public override bool EndsAt(Point2D point) {
				if (Chain.Head == null) {
					return false;
				}
				return (Point2D)Chain.Head.Point == point;
			}

			public override bool EndsAt(Point3D point) {
				if (Chain.Head == null) {
					return false;
				}
				return Chain.Head.Point == point;
			}

			public override void Attach(ClipEdge edge) {
				Chain.FirstEdge = edge;
			}

			public override ChainEnd Opposite() {
				return new TailEnd(Chain);
			}

			public override bool IsHead {
				get {
					return true;
				}
			}

			public override bool IsTail {
				get {
					return false;
				}
			}

			public override ClipEdge Edge {
				get {
					return Chain.FirstEdge;
				}
			}

			public override OutputChain.ChainPoint EndPoint {
				get {
					return Chain.Head;
				}
			}
		}

		internal class TailEnd : ChainEnd {
			public TailEnd(OutputChain chain) {
				Chain = chain;
			}

			public override void AddPoint(Point2D point, bool visible, bool clipIntersection) {
				Chain.AppendPoint(point, visible, clipIntersection);
			}

			public override void AddPoint(Point3D point, bool visible, bool clipIntersection) {
				Chain.AppendPoint(point, visible, clipIntersection);
			}

			public override void SetVisible(bool visible) {
				Chain.Tail.Visible = visible;
			}

			public override void AddIntersection(Point3D point) {
				throw new Exception(StringTable.GetString(4132));
			}

			public override bool EndsAt(Point2D point) {
				if (Chain.Tail == null) {
					return false;
				}
				return (Point2D)Chain.Tail.Point == point;
			}

			public override bool EndsAt(Point3D point) {
				if (Chain.Tail == null) {
					return false;
				}
				return Chain.Tail.Point == point;
			}

			public override void Attach(ClipEdge edge) {
				Chain.LastEdge = edge;
			}

			public override ChainEnd Opposite() {
				return new HeadEnd(Chain);
			}

			public override bool IsHead {
				get {
					return false;
				}
			}

			public override bool IsTail {
				get {
					return true;
				}
			}

			public override ClipEdge Edge {
				get {
					return Chain.LastEdge;
				}
			}

			public override OutputChain.ChainPoint EndPoint {
				get {
					return Chain.Tail;
				}
			}
		}

		/// <summary>
		/// Intersection of two active edges between two scanlines.
		/// </summary>
		internal class Intersection {
			public Point3D Point;
			public ClipEdge Edge1;
			public ClipEdge Edge2;
			public int Index1;
			public int Index2;

			public Intersection(ClipEdge edge1, ClipEdge edge2, int index1, int index2, Point3D point) {
				Edge1 = edge1;
				Index2 = index2;
				Edge2 = edge2;
				Index1 = index1;
				Point = point;
			}

			/// <summary>
			/// The clip operation decides from both Sides and sources what the crossing does to the
			/// output.
			/// </summary>
			public GarlaviaIntersectionType GetIntersectionType(IGarlaviaClipOperation clipOperation) {
				return clipOperation.GetIntersectionType(Edge1.Side, Edge1.IsClip, Edge2.Side, Edge2.IsClip);
			}

			/// <summary>
			/// Recomputes the crossing with BigRational arithmetic, used only to order points that
			/// are equal within the tolerance.
			/// </summary>
			public QUAVIRA.Math.Exact.Point2BR GetExactPoint() {
				QUAVIRA.Math.Exact.Geometry.Segment2BR segment = Edge1.ToSegment2BR();
				QUAVIRA.Math.Exact.Geometry.Segment2BR otherSegment = Edge2.ToSegment2BR();
				QUAVIRA.Math.Exact.BigRational[] parameters;
				QUAVIRA.Math.Exact.BigRational[] otherParameters;
				QUAVIRA.Math.Exact.Geometry.Segment2BR.GetIntersectionParameters(segment, otherSegment, out parameters, out otherParameters);
				return segment.Start + parameters[0] * segment.GetDelta();
			}

			public override string ToString() {
				return string.Format(StringTable.GetString(4546), Point, Edge1, Edge2);
			}

			internal class Comparer : IComparer<Intersection> {
				private double tolerance;

				public Comparer(double tolerance) {
					this.tolerance = tolerance;
				}

				/// <summary>
				/// Rows within tolerance of each other are ordered by x. Near-equal x falls back to
				/// exact points. Two crossings on a shared edge follow that edge's lean, so they
				/// are met from its bottom to its top; otherwise indices decide, Index1 ascending
				/// and Index2 descending.
				/// </summary>
				public int Compare(Intersection a, Intersection b) {
					if (a.Point.Y < b.Point.Y - tolerance) {
						return -1;
					}
					if (a.Point.Y > b.Point.Y + tolerance) {
						return 1;
					}
					if (MathUtil.AreApproxEqual(a.Point.X, b.Point.X, tolerance)) {
						QUAVIRA.Math.Exact.Point2BR pointA = a.GetExactPoint();
						QUAVIRA.Math.Exact.Point2BR pointB = b.GetExactPoint();
						if (pointA.Y < pointB.Y) {
							return -1;
						}
						if (pointA.Y > pointB.Y) {
							return 1;
						}
						if (pointA.X < pointB.X) {
							return -1;
						}
						if (pointA.X > pointB.X) {
							return 1;
						}
						return 0;
					}
					ClipEdge shared = null;
					if (a.Edge1 == b.Edge1 || a.Edge1 == b.Edge2) {
						shared = a.Edge1;
					}
					else if (a.Edge2 == b.Edge1 || a.Edge2 == b.Edge2) {
						shared = a.Edge2;
					}
					if (shared != null && !shared.IsHorizontal) {
						if (shared.Top.X > shared.Bottom.X) {
							if (a.Point.X < b.Point.X) {
								return -1;
							}
							if (a.Point.X > b.Point.X) {
								return 1;
							}
						}
						else {
							if (a.Point.X < b.Point.X) {
								return 1;
							}
							if (a.Point.X > b.Point.X) {
								return -1;
							}
						}
					}
					if (a.Index1 < b.Index1) {
						return -1;
					}
					if (a.Index1 > b.Index1) {
						return 1;
					}
					if (a.Index2 > b.Index2) {
						return -1;
					}
					if (a.Index2 < b.Index2) {
						return 1;
					}
					return 0;
				}
			}
		}

		/// <summary>
		/// Event on the current scanline, ordered by x and priority.
		/// </summary>
		internal abstract class SweepEvent : IComparable<SweepEvent> {
			public abstract void Process(ClipperBase clipper);

			public abstract double X {
				get;
			}

			public abstract int Priority {
				get;
			}

			/// <summary>
			/// Orders by x, then Priority.
			/// </summary>
			public int CompareTo(SweepEvent other) {
				if (X < other.X) {
					return -1;
				}
				if (X > other.X) {
					return 1;
				}
				return MathUtil.Compare(Priority, other.Priority);
			}

			public override string ToString() {
				return X.ToString();
			}
		}

		/// <summary>
		/// Walks the active edges of the previous scanline from left to right.
		/// </summary>
		private class EdgeEvent : SweepEvent {
			/// <summary>
			/// Walks activeEdges from left to right, taking each edge's x as its own.
			/// </summary>
			public ClipEdge Edge;
			public int Index;

			public override double X {
				get {
					return Edge.CurrentX;
				}
			}

			/// <summary>
			/// At equal x, clip edges with Side 1 come first (-2), then point events (-1), position
			/// events (0), non-clip edges (1) and the other clip edges (2).
			/// </summary>
			public override int Priority {
				get {
					if (Edge.IsClip) {
						if (Edge.Side == 1) {
							return -2;
						}
						return 2;
					}
					return 1;
				}
			}

			/// <summary>
			/// After the current edge is processed, the event re-queues itself with the next active
			/// edge, keyed by that edge's CurrentX.
			/// </summary>
			public override void Process(ClipperBase clipper) {
				Edge.ProcessEvent(clipper, Index);
				clipper.lastEventIndex = Index;
				Index++;
				if (Index < clipper.activeEdges.Count) {
					Edge = clipper.activeEdges[Index];
					clipper.events.AddNew(this);
				}
			}

			internal void Set(ClipEdge edge, int index) {
				Edge = edge;
				Index = index;
			}

			public override string ToString() {
				if (Edge != null) {
					return Edge.ToString();
				}
				return StringTable.GetString(4523);
			}
		}

		/// <summary>
		/// Marks an x-position on the scanline where horizontal edges end.
		/// </summary>
		private class PositionEvent : SweepEvent {
			private double x;

			public PositionEvent(double x) {
				this.x = x;
			}

			public override double X {
				get {
					return x;
				}
			}

			public override int Priority {
				get {
					return 0;
				}
			}

			/// <summary>
			/// Does nothing itself; its presence only makes the sweep stop at this x, so that
			/// horizontal edges ending there get finished.
			/// </summary>
			public override void Process(ClipperBase clipper) {
			}
		}

		internal abstract class OutputHandler {
			public abstract bool Handle(ClipperBase clipper, ClipEdge edge, bool inside);

			internal class PendingConnection : OutputHandler {
				private ClipEdge edge;
				private ChainEnd end;

				public void Set(ClipEdge edge, ChainEnd end) {
					this.edge = edge;
					this.end = end;
				}

				/// <summary>
				/// Moves a pending chain end onto the next contributing edge, detaching it from the
				/// edge that held it. It returns false when that is the same edge, so no sweep
				/// point is added.
				/// </summary>
				public override bool Handle(ClipperBase clipper, ClipEdge other, bool inside) {
					ClipEdge attachedEdge = end.Edge;
					if (attachedEdge != null) {
						attachedEdge.OutputEnd = null;
					}
					other.OutputEnd = end;
					return edge != other;
				}
			}

			internal class NewPolygon : OutputHandler {
				public ClipEdge Edge;

				/// <summary>
				/// Starts a new polygon chain between the waiting edge and the next contributing
				/// edge.
				/// </summary>
				public override bool Handle(ClipperBase clipper, ClipEdge other, bool inside) {
					PolygonChain chain = clipper.CreatePolygonChain();
					clipper.StartPolygon(chain, Edge, other, inside);
					return true;
				}
			}
		}
	}
}
