/*
 * Clips polylines whose points carry interpolatable tags against polygon regions, using a sweep
 * line that moves bottom to top. Clip polygons become chains of area edges and subject polylines
 * become chains of line edges, each grouped into bounds that rise from a local minimum. All minima
 * are sorted and fed to a ClipperState, which pops scanlines in ascending Y, applies the crossings
 * found since the previous scanline, then walks each scanline's edges in X columns while tracking
 * clip and subject winding. A line edge opens a PolylineChain when it lies inside the clip region
 * and cuts it when it leaves or ends, interpolating tags at new points; only these chains are
 * returned. The instance form builds the clip minima once and reuses them, with one clipper state
 * and one scratch list, on every Clip call.
 */
using System;
using System.Collections.Generic;
using QUAVIRA.Math;

namespace QUAVIRA.Math.Geometry {
  /// <summary>
  /// Clips polylines whose points carry tags of a general type against a polygonal clip region.
  /// </summary>
  /// <typeparam name="T">
  /// The type of the tags of the points. These tags are interpolated in the result.
  /// </typeparam>
  public partial class GarlaviaClipper2DT<T> where T : IInterpolatable<T> {
    /// <summary>
    /// One state object serves every instance Clip call; Clip switches its operation before each
    /// run and reads its clipped flag afterwards.
    /// </summary>
    readonly LineClipperState clipperState;
    /// <summary>
    /// Returned for every empty result, so empty results from different runs are the same
    /// zero-length array.
    /// </summary>
    static readonly Polyline2DT<T>[] emptyPolylines;
    static readonly Action<Edge, Edge> contributingEdgePostCheck;

    /// <summary>
    /// Runs once per closed type T and creates the shared empty result and the post-check delegate.
    /// </summary>
    static GarlaviaClipper2DT() {
      emptyPolylines = new Polyline2DT<T>[0];
      contributingEdgePostCheck = ContributingEdgePostCheck;
    }

    /// <summary>
    /// Creates the clipper.
    /// </summary>
    /// <param name="clip">
    /// Contains the polygons that serve as the clip region.
    /// </param>
    /// <param name="polygonFillMode">
    /// Determines the polygon fill mode that is applied to the clip polygon.
    /// </param>
    public GarlaviaClipper2DT(IEnumerable<IList<Point2DT<T>>> clip, PolygonFillMode polygonFillMode)
      : this(clip, false, polygonFillMode) {
    }

    /// <summary>
    /// Clip-polygon minima built and sorted once by the constructor. Their edge objects are handed
    /// to every run, and the sweep rewrites per-run fields on them such as side, output, current X
    /// and the coincidence flag.
    /// </summary>
    private readonly List<LocalMinimum> ourLocalMinima = new List<LocalMinimum>();
    /// <summary>
    /// Scratch list for one instance run: it is filled with the clip minima plus the subject
    /// minima, sorted and linked by Process, then cleared.
    /// </summary>
    private readonly List<LocalMinimum> localMinima = new List<LocalMinimum>();

    /// <summary>
    /// Create the clipper.
    /// </summary>
    /// <param name="clip">
    /// Contains the polygons that serve as the clip region.
    /// </param>
    /// <param name="reverseClipRegion">
    /// True to reverse the clip region. I.e. to clip to what normally is clipped away.
    /// </param>
    /// <param name="polygonFillMode">
    /// Determines the polygon fill mode that is applied to the clip polygon.
    /// </param>
    public GarlaviaClipper2DT(IEnumerable<IList<Point2DT<T>>> clip, bool reverseClipRegion, PolygonFillMode polygonFillMode) {
      // Only the positions of the clip points are used, so clip edges carry default(T) tags. Where
      // a subject line crosses a clip edge, the tag of the new point is interpolated along the
      // line edge instead.
      foreach (IList<Point2DT<T>> polygon in clip) AddToLocalMinima(new Polygon2D(System.Linq.Enumerable.Select(polygon, p => p.Position)), true, ourLocalMinima);
      // Process sorts the combined list again on each run, after the subject minima are appended.
      ourLocalMinima.Sort();
      var garlaviaClipOperation = GarlaviaClipOperation.Intersection;
      // The operation is always Intersection; reverseClipRegion turns it into clipping to the
      // outside of the clip polygons.
      clipperState = new LineClipperState(garlaviaClipOperation, polygonFillMode, reverseClipRegion);
    }


    /// <summary>
    /// Clips the subject polylines against the clip region supplied in the constructor and return the results.
    /// </summary>
    /// <param name="subject">
    /// The subject polylines that need to be clipped.
    /// </param>
    /// <param name="clipped">
    /// Returns true if any part of the input was clipped away.
    /// </param>
    /// <returns>
    /// Returns the clipped parts of the subject.
    /// </returns>
    public IList<Polyline2DT<T>> Clip(IList<Polyline2DT<T>> subject, out bool clipped) {
      // Runs on the instance's shared state and scratch list. localMinima holds the clip minima
      // plus this call's subject minima until the run ends, and is then cleared for the next call.
      var clipperState = this.clipperState;
      var garlaviaClipOperation = GarlaviaClipOperation.Intersection;
      clipperState.SetClipOperation(garlaviaClipOperation);
      localMinima.AddRange(ourLocalMinima);
      foreach (Polyline2DT<T> polyline in subject) AddToLocalMinima(polyline, localMinima);
      var result = Clip(clipperState, localMinima);
      localMinima.Clear();
      // Run resets this flag, and the sweep sets it whenever a subject edge is found outside the
      // region or loses its output.
      clipped = clipperState.clipped;
      return result;
    }

    #region Static clip methods.

    /// <summary>
    /// Clips the subject polylines to the clip region and returns the results.
    /// </summary>
    /// <param name="clip">
    /// The region to clip to.
    /// </param>
    /// <param name="subject">
    /// The polylines to be clipped.
    /// </param>
    /// <param name="fillMode">
    /// Determines how to treat self-intersecting polygons.
    /// </param>
    /// <returns>
    /// The clipped polylines.
    /// </returns>
    public static IList<Polyline2DT<T>> Clip(IList<Polygon2D> clip, IList<Polyline2DT<T>> subject, PolygonFillMode fillMode) {
      return Clip(clip, false, subject, fillMode);
    }

    /// <summary>
    /// Clips the subject polylines to the clip region and returns the results.
    /// </summary>
    /// <param name="clip">
    /// The region to clip to.
    /// </param>
    /// <param name="reverseClipRegion">
    /// True to reverse the clip region. I.e. to clip to what normally is clipped away.
    /// </param>
    /// <param name="subject">
    /// The polylines to be clipped.
    /// </param>
    /// <param name="fillMode">
    /// Determines how to treat self-intersecting polygons.
    /// </param>
    /// <returns>
    /// The clipped polylines.
    /// </returns>
    public static IList<Polyline2DT<T>> Clip(IList<Polygon2D> clip, bool reverseClipRegion, IList<Polyline2DT<T>> subject, PolygonFillMode fillMode) {
      // Unlike the instance form, this builds the minima and a fresh clipper state on every call,
      // so no sweep state carries over between calls.
      List<LocalMinimum> localMinima = new List<LocalMinimum>();
      // Clip points are plain Polygon2D positions here, so their edges get default(T) tags.
      foreach (Polygon2D polygon in clip) AddToLocalMinima(polygon, true, localMinima);
      foreach (Polyline2DT<T> polygon in subject) AddToLocalMinima(polygon, localMinima);
      ClipperState clipperState = new LineClipperState(GarlaviaClipOperation.Intersection, fillMode, reverseClipRegion);
      return Clip(clipperState, localMinima);
    }
    #endregion

    /// <summary>
    /// Turns one closed clip polygon into area edges. Each edge is stored bottom-to-top, and
    /// isAscending tells whether the path runs upward along it; up means larger Y, or larger X at
    /// equal Y. Runs of edges in one direction are chained bottom-to-top through nextInBound, and
    /// every turn from down to up adds an AreaLocalMinimum. For the square (0,0),(1,0),(1,1),(0,1)
    /// the only minimum is at (0,0), with the closing left side and the bottom side as its edges.
    /// The left side's bound continues along the top side.
    /// </summary>
    internal static void AddToLocalMinima(Polygon2D polygon, bool isClip, List<LocalMinimum> localMinima) {
      // An empty polygon adds nothing.
      if (polygon.Count == 0) return;

      PathKind pathKind = new AreaPathKind();
      Point2DT<T> vertex = new Point2DT<T>(Point2D.NaN, default(T));
      Point2DT<T> initial = new Point2DT<T>(polygon[0], default(T));
      int lastIndex = polygon.Count - 1;

      // Don't allow two subsequent vertices to be the same.
      int direction = 0;
      // Scans back from the last vertex for the first one that differs from vertex 0, so trailing
      // repeats of the start point are ignored. If every vertex equals vertex 0, the loop ends at
      // -1 and the walk below adds no minimum.
      for (; lastIndex >= 0; lastIndex--) {
        vertex = new Point2DT<T>(polygon[lastIndex], default(T));
        direction = System.Math.Sign(initial.Y - vertex.Y);
        if (direction == 0) direction = System.Math.Sign(initial.X - vertex.X);
        if (direction != 0) break;
      }
      int firstDirection = direction;
      // The closing edge, from that vertex back to vertex 0, is built first. The walk then starts
      // with its direction, so a turn at vertex 0 is detected in the first step.
      Edge edge = direction > 0
                    ? new Edge(pathKind, isClip, vertex, initial, true)
                    : new Edge(pathKind, isClip, initial, vertex, false);
      Edge firstEdge = edge;
      vertex = initial;
      int lastIndexTmp = lastIndex;
      // Walks vertices 1..lastIndex only, so the copies of vertex 0 past lastIndex are not visited
      // again.
      for (int i = 1; i <= lastIndexTmp; i++) {
        Point2DT<T> next = new Point2DT<T>(polygon[i], default(T));
        int sign = System.Math.Sign(next.Y - vertex.Y);
        if (sign == 0) sign = System.Math.Sign(next.X - vertex.X);
        // A vertex equal to the previous one yields no edge.
        if (sign == 0) continue;
        Edge newEdge;
        // While the direction holds, the bound is chained upward. Going up, the old edge points to
        // the new one above it; going down, the new edge lies below, so it points to the old one.
        if (sign == direction) {
          if (sign > 0) {
            newEdge = new Edge(pathKind, isClip, vertex, next, true);
            edge.nextInBound = newEdge;
          } else {
            newEdge = new Edge(pathKind, isClip, next, vertex, false);
            newEdge.nextInBound = edge;
          }
        } else if (sign > 0 && direction < 0) {
          newEdge = new Edge(pathKind, isClip, vertex, next, true);
          localMinima.Add(new AreaLocalMinimum(pathKind, vertex, edge, newEdge));
        } else {
          newEdge = new Edge(pathKind, isClip, next, vertex, false);
        }
        // previous and next keep path order, whatever the bound direction.
        newEdge.previous = edge;
        edge.next = newEdge;
        direction = sign;
        vertex = next;
        edge = newEdge;
      }
      // Closes the ring at the last distinct vertex, applying the same rules to the last walked
      // edge and the closing edge.
      if (firstDirection == direction) {
        if (firstDirection > 0) {
          edge.nextInBound = firstEdge;
        } else {
          firstEdge.nextInBound = edge;
        }
      } else if (firstDirection > 0 && direction < 0) {
        // This minimum sits at the position of polygon[lastIndex], where the walked path turns
        // back up into the closing edge.
        localMinima.Add(new AreaLocalMinimum(pathKind, vertex, edge, firstEdge));
      }
      firstEdge.previous = edge;
      edge.next = firstEdge;
    }

    /// <summary>
    /// Adds a subject polyline as line edges. Unlike polygon edges, zero-length edges are kept (the
    /// sweep passes over them), so every vertex reaches the output; such an edge runs in the
    /// direction of the edge before it (or after it, at the start). A vertex where the path turns
    /// from going down to going up is a local minimum, and so is an open end that starts a rising
    /// edge; a single point is a minimum without edges.
    /// </summary>
    internal static void AddToLocalMinima(Polyline2DT<T> polyline, List<LocalMinimum> localMinima) {
      int count = polyline.Count;
      if (count == 0) return;
      PathKind pathKind = new LinePathKind(polyline.Closed);
      // A lone point becomes a minimum with no edges. ProcessLineMinimum emits it as a one-point
      // chain only while IsOnClipBoundary holds.
      if (count == 1) {
        localMinima.Add(new LineLocalMinimum(pathKind, polyline[0]));
        return;
      }
      bool closed = polyline.Closed;
      // A closed polyline gets one more edge, from the last point back to the first, through the
      // modulo index.
      int edgeCount = closed ? count : count - 1;
      int[] directions = new int[edgeCount];
      int lastDirection = 0;
      // First pass: records each edge's direction, 0 for a repeated point, and remembers the last
      // nonzero direction.
      for (int i = 0; i < edgeCount; i++) {
        Point2DT<T> from = polyline[i];
        Point2DT<T> to = polyline[(i + 1) % count];
        int sign = System.Math.Sign(to.Y - from.Y);
        if (sign == 0) sign = System.Math.Sign(to.X - from.X);
        directions[i] = sign;
        if (sign != 0) lastDirection = sign;
      }
      // Zero-length edges follow the edge before them; leading ones follow the first real
      // direction (the last one for a closed polyline, whose edge comes before them).
      int carried = closed ? lastDirection : 0;
      // Example: open points (0,0),(0,0),(1,1),(2,0) give directions 0,+1,-1. carried starts at
      // the first nonzero value, +1, so the directions become +1,+1,-1. When all points coincide,
      // carried falls back to +1 and every edge counts as ascending.
      if (carried == 0) {
        for (int i = 0; i < edgeCount && carried == 0; i++) carried = directions[i];
        if (carried == 0) carried = 1;
      }
      for (int i = 0; i < edgeCount; i++) {
        if (directions[i] == 0) directions[i] = carried;
        else carried = directions[i];
      }
      // Each edge is stored bottom-to-top, and each vertex is linked as soon as both of its edges
      // exist.
      Edge[] edges = new Edge[edgeCount];
      for (int i = 0; i < edgeCount; i++) {
        Point2DT<T> from = polyline[i];
        Point2DT<T> to = polyline[(i + 1) % count];
        edges[i] = directions[i] > 0
                     ? new Edge(pathKind, false, from, to, true)
                     : new Edge(pathKind, false, to, from, false);
        // In the example, edges 0 and 1 form one rising bound. The turn at (1,1) is a local
        // maximum, so Link adds no minimum there.
        if (i > 0) Link(edges[i - 1], directions[i - 1], edges[i], directions[i], polyline[i], pathKind, localMinima);
      }
      if (closed) {
        // For a closed polyline the seam at point 0 is linked like any other vertex, so there are
        // no open ends.
        Link(edges[edgeCount - 1], directions[edgeCount - 1], edges[0], directions[0], polyline[0], pathKind, localMinima);
      } else {
        // An open end whose first edge rises starts a bound of its own, as does an end reached by
        // a falling last edge. In the example these are the one-edge minima at (0,0) and (2,0).
        if (directions[0] > 0) localMinima.Add(new LineLocalMinimum(pathKind, polyline[0], edges[0], null));
        if (directions[edgeCount - 1] < 0) localMinima.Add(new LineLocalMinimum(pathKind, polyline[count - 1], edges[edgeCount - 1], null));
      }
    }

    /// <summary>
    /// Links two consecutive line edges meeting at vertex, as in the polygon case: the same
    /// direction continues the bound upward, a turn from down to up is a local minimum.
    /// </summary>
    private static void Link(Edge edge, int direction, Edge nextEdge, int nextDirection, Point2DT<T> vertex,
      PathKind pathKind, List<LocalMinimum> localMinima) {
      // When the path keeps going down, the order flips and nextEdge, which lies below, points to
      // edge. A turn from up to down adds nothing, so both bounds end at vertex.
      if (direction == nextDirection) {
        if (direction > 0) {
          edge.nextInBound = nextEdge;
        } else {
          nextEdge.nextInBound = edge;
        }
      } else if (direction < 0 && nextDirection > 0) {
        localMinima.Add(new LineLocalMinimum(pathKind, vertex, edge, nextEdge));
      }
      nextEdge.previous = edge;
      edge.next = nextEdge;
    }

    /// <summary>
    /// Runs the sweep, then converts each PolylineChain, in creation order, into a tagged polyline
    /// that keeps the chain's closed flag.
    /// </summary>
    private static IList<Polyline2DT<T>> Clip(ClipperState clipperState, List<LocalMinimum> localMinima) {
      Process(clipperState, localMinima);

      if (clipperState.polylineChains.Count == 0) return emptyPolylines;

      List<Polyline2DT<T>> results = new List<Polyline2DT<T>>(clipperState.polylineChains.Count);

      foreach (PolylineChain chain in clipperState.polylineChains) {
        // A chain that never received a point is skipped.
        if (chain.head == null) continue;
        results.Add(chain.ToPolyline2DT());
      }

      // Cleared so that a reused state starts its next run with no chains.
      clipperState.polylineChains.Clear();

      // If every chain was empty, the shared empty array is returned as well.
      if (results.Count == 0) {
        return emptyPolylines;
      }

      return results;
    }

    /// <summary>
    /// Sorts the minima by Y, then X, with minima that have edges before bare points, and links
    /// them through next in that order. Only the lowest Y is pushed here; each minimum schedules
    /// its successor when processed, so later Y values enter the scanline stack as the sweep
    /// reaches them.
    /// </summary>
    private static void Process(ClipperState clipperState, List<LocalMinimum> localMinima) {
      // With no minima there is nothing to sweep, and Run is not called.
      if (localMinima.Count <= 0) return;
      localMinima.Sort();
      LocalMinimum first = localMinima[localMinima.Count - 1];
      first.next = null;
      for (int i = localMinima.Count - 2; i >= 0; i--) {
        LocalMinimum localMinimum = localMinima[i];
        localMinimum.next = first;
        first = localMinimum;
      }
      clipperState.nextLocalMinimum = first;
      clipperState.scanLines.Push(first.point.Y);
      clipperState.Run();
    }

    private static void ContributingEdgePostCheck(Edge edge1, Edge edge2) {
    }

    /// <summary>
    /// Holds all mutable sweep data for one run: the scanline and event queues, the active and
    /// horizontal edge lists, running clip and subject windings, and the output chains. Run drives
    /// it, and local minima and edge events call back into it.
    /// </summary>
    internal class ClipperState {
      public IGarlaviaClipOperation clipOperation;
      public PolygonFillMode fillMode;

      /// <summary>
      /// True to reverse the clip region.
      /// </summary>
      public bool clipReverse;

      /// <summary>
      /// True to reverse the subject region.
      /// </summary>
      public bool subjectReverse;

      /// <summary>
      /// Set to true when at least some portion of the subject was discarded by the clipping.
      /// </summary>
      public bool clipped;

      /// <summary>
      /// Winding each scanline starts with. It is nonzero only under EvenOdd, where the constructor
      /// expresses a reversed region as starting parity 1.
      /// </summary>
      public int initialClipWinding;
      public int initialSubjectWinding;
      public int groupEdgeIndex;
      /// <summary>
      /// Index of the active edge most recently handled by the EdgeEvent.
      /// </summary>
      public int currentEdgeIndex;
      /// <summary>
      /// Index in nextActiveEdges where the current column's edges begin; ProcessColumn winds only
      /// the edges from here on.
      /// </summary>
      private int groupStart;
      /// <summary>
      /// Position of the current column: the X of the events being processed and the Y of the
      /// scanline.
      /// </summary>
      public double currentX;
      public double currentY;
      public LocalMinimum nextLocalMinimum;
      public Edge firstBackEdge;
      public Edge lastFrontEdge;
      /// <summary>
      /// Column bookkeeping for area outputs. RegisterFront and RegisterBack fill these fields, and
      /// ProcessColumn uses them to merge or hand over chains.
      /// </summary>
      public OutputSide firstBackOutput;
      public OutputSide lastFrontOutput;
      public Edge openFrontEdge;
      public Edge joinEdge;
      public OutputSide openFrontOutput;
      protected int clipWinding;
      protected int subjectWinding;
      public Edge previousContributingEdge;
      /// <summary>
      /// insideBefore describes the edge whose output is being decided, and insideAfter describes
      /// the edge most recently wound; see UpdateWinding.
      /// </summary>
      private bool insideBefore;
      private bool insideAfter;
      /// <summary>
      /// Set at each new column from IsInsideClip, and set to true when a clip edge is processed in
      /// the column or a horizontal clip edge finishes. Together with horizontalClipEdgeCount it
      /// forms IsOnClipBoundary.
      /// </summary>
      public bool crossedClipBoundary;
      /// <summary>
      /// Horizontal edges currently in horizontalEdges, counted separately for clip edges and line
      /// edges.
      /// </summary>
      public int horizontalClipEdgeCount;
      public int horizontalLineEdgeCount;
      /// <summary>
      /// Pending scanline Ys, kept sorted so that Pop yields the smallest.
      /// </summary>
      public readonly ScanLineStack scanLines = new ScanLineStack();
      /// <summary>
      /// Events of the current scanline, kept sorted so that Pop yields the smallest X, and at
      /// equal X the lowest priority.
      /// </summary>
      public readonly ScanEventQueue events = new ScanEventQueue();
      public int nextChainIndex = 1;
      public readonly List<OutputChain> finishedChains = new List<OutputChain>();
      /// <summary>
      /// Output polylines in creation order. Each chain stores its own list node, so EndLine can
      /// remove a chain that another chain absorbs.
      /// </summary>
      public readonly LinkedList<PolylineChain> polylineChains = new LinkedList<PolylineChain>();
      /// <summary>
      /// activeEdges is read during a scanline while nextActiveEdges is built, and the two swap at
      /// its end. FindIntersections rebuilds nextActiveEdges in the new X order and swaps them
      /// again.
      /// </summary>
      public List<Edge> activeEdges = new List<Edge>();
      public List<Edge> nextActiveEdges = new List<Edge>();
      /// <summary>
      /// Horizontal edges lying on the current scanline. They are wound after the non-horizontal
      /// edges of each column and leave when the sweep passes their right end.
      /// </summary>
      public readonly List<Edge> horizontalEdges = new List<Edge>();
      private List<Intersection> intersections = new List<Intersection>();
      /// <summary>
      /// Intersections whose Ys differ by less than 1e-06 count as level and are ordered by the
      /// comparer's other keys.
      /// </summary>
      private Intersection.IntersectionComparer intersectionComparer = new Intersection.IntersectionComparer(1e-06);
      /// <summary>
      /// Single event and join objects that are reused; ProcessColumn tells which join is pending
      /// by comparing the join with outputJoin.
      /// </summary>
      private EdgeEvent edgeEvent = new EdgeEvent();
      private PendingJoin.OutputJoin outputJoin = new PendingJoin.OutputJoin();
      private PendingJoin.EdgeJoin edgeJoin = new PendingJoin.EdgeJoin();
      private bool enabled = true;

      /// <summary>
      /// Under EvenOdd a reversed region is expressed by starting the winding parity at 1, so the
      /// reverse flags are cleared. Under NonZero the flags stay and are applied by XOR in
      /// IsInsideClip and IsInsideSubject and in SetSideNonZero.
      /// </summary>
      public ClipperState(IGarlaviaClipOperation clipOperation, PolygonFillMode fillMode, bool clipReverse) {
        this.clipOperation = clipOperation;
        this.fillMode = fillMode;
        this.clipReverse = clipReverse;
        subjectReverse = clipOperation.SubjectRegionReversed;
        if (fillMode == PolygonFillMode.EvenOdd) {
          initialClipWinding = clipReverse ? 1 : 0;
          this.clipReverse = false;
          initialSubjectWinding = subjectReverse ? 1 : 0;
          subjectReverse = false;
        }
      }

      /// <summary>
      /// Applies the subject reversal of the operation the same way as the constructor: as a flag
      /// under NonZero and as a starting parity under EvenOdd.
      /// </summary>
      public void SetClipOperation(IGarlaviaClipOperation clipOperation) {
        this.clipOperation = clipOperation;
        if (fillMode == PolygonFillMode.NonZero) {
          subjectReverse = clipOperation.SubjectRegionReversed;
          return;
        }
        initialSubjectWinding = clipOperation.SubjectRegionReversed ? 1 : 0;
        subjectReverse = false;
      }

      /// <summary>
      /// Pops scanlines in ascending Y until none remain. The first scanline skips intersection
      /// handling because no edges are active before it. Each later scanline first resolves the
      /// crossings since the previous one, so activeEdges is in the new X order before the scanline
      /// is walked.
      /// </summary>
      public void Run() {
        clipped = false;
        double? y = scanLines.Pop();
        if (!y.HasValue) return;
        currentY = y.Value;
        ProcessScanLine();
        y = scanLines.Pop();
        while (y.HasValue) {
          currentY = y.Value;
          ProcessIntersections();
          ProcessScanLine();
          y = scanLines.Pop();
        }
      }

      /// <summary>
      /// Walks one scanline from left to right. A single EdgeEvent steps through activeEdges in
      /// order, and the pending local minimum at this Y joins the same queue. Events sharing an X
      /// form a column; ProcessColumn runs each time the X changes and once at the end.
      /// </summary>
      protected virtual void ProcessScanLine() {
        nextActiveEdges.Clear();
        groupEdgeIndex = 0;
        groupStart = 0;
        // Windings restart from their initial values because every scanline starts left of all
        // edges.
        clipWinding = initialClipWinding;
        crossedClipBoundary = false;
        subjectWinding = initialSubjectWinding;
        // The queue is empty at this point, so Push makes the edge event its only entry.
        if (activeEdges.Count > 0) {
          edgeEvent.Set(activeEdges[0], 0);
          events.Push(edgeEvent);
        }
        // Only the next minimum in the chain is queued here; its Process queues the following one
        // when it shares this Y.
        if (nextLocalMinimum != null && nextLocalMinimum.point.Y == currentY) {
          events.InsertUnique(nextLocalMinimum);
        }
        firstBackEdge = null;
        firstBackOutput = null;
        lastFrontEdge = null;
        lastFrontOutput = null;
        openFrontEdge = null;
        ScanEvent scanEvent = events.Pop();
        currentX = scanEvent.X;
        while (scanEvent != null) {
          // A new X closes the previous column. groupStart moves past the edges already placed, so
          // the next column winds only its own edges.
          if (scanEvent.X != currentX) {
            ProcessColumn();
            groupEdgeIndex = currentEdgeIndex;
            groupStart = nextActiveEdges.Count;
            // crossedClipBoundary restarts as the inside-clip state left by the columns processed
            // so far.
            crossedClipBoundary = IsInsideClip;
            currentX = scanEvent.X;
            // Horizontals are advanced before the events at the new X, so a horizontal whose right
            // end lies at or left of this X is replaced or removed first.
            ProcessHorizontals();
          }
          scanEvent.Process(this);
          scanEvent = events.Pop();
        }
        // The last column has no following X to trigger it.
        ProcessColumn();
        // nextActiveEdges now holds, in X order, the edges that continue above this scanline, so
        // it becomes activeEdges.
        List<Edge> edges = activeEdges;
        activeEdges = nextActiveEdges;
        nextActiveEdges = edges;
      }

      /// <summary>
      /// For each horizontal edge, registers its area output at the current point. Once the sweep
      /// reaches its right end (top.X), its bound is advanced. A following horizontal takes its
      /// slot and queues a PositionEvent at its own right end; a non-horizontal edge moves into
      /// nextActiveEdges and schedules its top Y. With no following edge, a line ends through
      /// EndLine.
      /// </summary>
      internal virtual void ProcessHorizontals() {
        // Column bookkeeping restarts here because this runs at the start of each new column.
        openFrontEdge = null;
        firstBackEdge = null;
        firstBackOutput = null;
        lastFrontEdge = null;
        lastFrontOutput = null;
        for (int index = 0; index < horizontalEdges.Count; index++) {
          Edge edge = horizontalEdges[index];
          edge.RegisterAtCurrentPoint(this);
          // This edge still extends to the right of the current X.
          if (!(edge.top.X <= currentX)) continue;
          Edge next = edge.nextInBound;
          if (next != null) {
            edge.PassSideToNext();
            next.currentX = next.bottom.X;
            if (next.IsHorizontal) {
              horizontalEdges[index] = next;
              // A line edge with output records its right end before handing over, so the vertex
              // reaches the chain.
              if (edge.pathKind.IsLine && edge.Output != null) {
                edge.AddPoint(edge.top);
              }
              events.InsertIfAbsent(new PositionEvent(next.top.X));
              continue;
            }
            // index is stepped back after RemoveAt so that the next entry is not skipped.
            horizontalEdges.RemoveAt(index);
            index--;
            InsertIntoNextActive(next);
            scanLines.InsertIfAbsent(next.top.Y);
            if (edge.pathKind.IsLine) {
              horizontalLineEdgeCount--;
              if (edge.Output != null) {
                edge.AddPoint(edge.top);
              }
            }
          } else {
            horizontalEdges.RemoveAt(index);
            index--;
            if (edge.pathKind.IsLine) {
              edge.EndLine(this);
              horizontalLineEdgeCount--;
            }
          }
          // A finished horizontal clip edge marks the clip boundary at this X.
          if (edge.isClip) {
            horizontalClipEdgeCount--;
            crossedClipBoundary = true;
          }
        }
      }

      /// <summary>
      /// Winds the edges placed in this column, from groupStart, and then the horizontals, deciding
      /// each edge's output one step late. An edge's inside state is only in insideBefore once the
      /// next edge has been wound, so the last edge copies insideAfter itself. The windings are
      /// saved before the horizontals and restored after them, so horizontals do not shift later
      /// columns. A join still pending at the end is resolved against the last front output
      /// registered in the column.
      /// </summary>
      public void ProcessColumn() {
        previousContributingEdge = null;
        insideAfter = false;
        PendingJoin join = null;
        // A back output registered with no front before it becomes the pending join, to be handed
        // to the first contributing area edge.
        if (firstBackEdge != null) {
          outputJoin.Set(firstBackEdge, firstBackOutput);
          join = outputJoin;
        }
        int count = nextActiveEdges.Count;
        Edge previous = null;
        if (count > groupStart) {
          int index = groupStart;
          previous = nextActiveEdges[index];
          UpdateWinding(previous);
          for (index++; index < count; index++) {
            Edge edge = nextActiveEdges[index];
            UpdateWinding(edge);
            CancelCoincidentSides(previous, edge);
            ProcessEdgeOutput(previous, ref join);
            previous = edge;
          }
        }
        if (horizontalEdges.Count > 0) {
          int savedClipWinding = clipWinding;
          int savedSubjectWinding = subjectWinding;
          int horizontalCount = horizontalEdges.Count;
          for (int index = 0; index < horizontalCount; index++) {
            Edge edge = horizontalEdges[index];
            UpdateWinding(edge);
            if (previous != null) {
              CancelCoincidentSides(previous, edge);
              ProcessEdgeOutput(previous, ref join);
            }
            previous = edge;
          }
          if (previous != null) {
            insideBefore = insideAfter;
            ProcessEdgeOutput(previous, ref join);
          }
          clipWinding = savedClipWinding;
          subjectWinding = savedSubjectWinding;
        } else if (previous != null) {
          insideBefore = insideAfter;
          ProcessEdgeOutput(previous, ref join);
        }
        // Nothing to resolve without both a pending join and a registered front.
        if (join == null || lastFrontEdge == null) return;
        // A dangling back and a dangling front: their chains are merged at the point where the
        // back's edge meets the current position.
        if (join == outputJoin) {
          MergePending(firstBackEdge, firstBackOutput, lastFrontEdge, lastFrontOutput, firstBackOutput.Edge.PointAt(currentX, currentY));
          return;
        }
        // An edge still waiting for a partner takes the last front output, and a point is added
        // unless it is that front's own edge.
        PendingJoin.EdgeJoin pendingEdgeJoin = (PendingJoin.EdgeJoin)join;
        pendingEdgeJoin.edge.Output = lastFrontOutput;
        if (pendingEdgeJoin.edge != lastFrontEdge) {
          AddCurrentPoint(pendingEdgeJoin.edge);
        }
      }

      /// <summary>
      /// Removes boundary status from two adjacent coincident area edges that cancel each other.
      /// Under EvenOdd, a same-source pair always cancels, and a pair from different sources
      /// cancels only with opposite sides (1 + 2 = 3). Under NonZero, different sources need
      /// opposite sides and the same source needs opposite directions. Line edges and edges with
      /// side 0 are left alone.
      /// </summary>
      private void CancelCoincidentSides(Edge previous, Edge edge) {
        if (!edge.isCoincident || edge.side == 0 || previous.side == 0) return;
        if (!edge.pathKind.IsArea || !previous.pathKind.IsArea) return;
        if (fillMode == PolygonFillMode.EvenOdd) {
          if (edge.isClip != previous.isClip && previous.side + edge.side != 3) return;
          previous.side = 0;
          edge.side = 0;
          return;
        }
        if (edge.isClip != previous.isClip) {
          if (previous.side + edge.side == 3) {
            previous.side = 0;
            edge.side = 0;
          }
          return;
        }
        if (edge.isAscending == previous.isAscending) return;
        previous.side = 0;
        edge.side = 0;
      }

      /// <summary>
      /// Computes side from the winding to the left of the edge, since UpdateWinding calls it
      /// before crossing, using the winding and reverse flag of the edge's own region.
      /// </summary>
      private void UpdateSide(Edge edge) {
        int windingCount;
        bool reverse;
        if (edge.isClip) {
          windingCount = clipWinding;
          reverse = clipReverse;
        } else {
          windingCount = subjectWinding;
          reverse = subjectReverse;
        }
        if (fillMode == PolygonFillMode.EvenOdd) {
          edge.SetSideEvenOdd(windingCount, reverse);
        } else {
          edge.SetSideNonZero(windingCount, reverse);
        }
      }

      /// <summary>
      /// Inserts both edges of a clip minimum into the current column, left before right, and swaps
      /// them when the cross product of their directions is positive. When left is horizontal,
      /// InsertEdge returns -index-2, so leftIndex+1 is -index-1 and the right edge goes just after
      /// it in horizontalEdges. Example: index 3 returns -5, which gives startIndex -4 and puts the
      /// right edge at 4.
      /// </summary>
      internal void ProcessAreaMinimum(AreaLocalMinimum localMinimum) {
        Edge left = localMinimum.leftEdge;
        Edge right = localMinimum.rightEdge;
        if (left.HasPositiveCross(right)) {
          MathUtil.Swap<Edge>(ref left, ref right);
        }
        int leftIndex = InsertEdge(groupStart, left);
        InsertEdge(leftIndex + 1, right);
        // Horizontal clip edges are counted so that IsOnClipBoundary holds while they lie on the
        // scanline.
        if (left.isClip) {
          if (left.IsHorizontal) {
            horizontalClipEdgeCount += 2;
            return;
          }
          if (right.IsHorizontal) {
            horizontalClipEdgeCount++;
          }
        }
      }

      /// <summary>
      /// Starts the bounds of a subject line minimum. A bare point is emitted as a one-point chain
      /// only when IsOnClipBoundary holds. Otherwise the left edge gets side 2 if it ascends and 1
      /// if not, the right edge gets the other value, and each bound is inserted after skipping
      /// zero-length edges at its start.
      /// </summary>
      internal void ProcessLineMinimum(LineLocalMinimum localMinimum) {
        Edge left = localMinimum.leftEdge;
        Edge right = localMinimum.rightEdge;
        if (right != null) {
          if (left.HasPositiveCross(right)) {
            MathUtil.Swap<Edge>(ref left, ref right);
          }
        }
        // Only a lone point has no left edge.
        if (left == null) {
          if (IsOnClipBoundary) {
            PolylineChain chain = new PolylineChain(false);
            chain.AddLast(localMinimum.point);
            chain.listNode = polylineChains.AddLast(chain);
          }
          return;
        }
        // The two sides of a line minimum always add up to 3.
        left.side = left.isAscending ? (byte)2 : (byte)1;
        int leftIndex = InsertBound(groupStart, null, left);
        if (leftIndex < 0) {
          horizontalLineEdgeCount++;
        }
        // An open end has no right edge.
        if (right == null) return;
        right.side = (byte)(3 - left.side);
        InsertBound(leftIndex + 1, left, right);
      }

      /// <summary>
      /// True when the inside-clip state at the column start was inside, when a clip edge passed
      /// through this column, or while a horizontal clip edge lies on the scanline.
      /// </summary>
      private bool IsOnClipBoundary {
        get {
          return crossedClipBoundary || horizontalClipEdgeCount > 0;
        }
      }

      /// <summary>
      /// Returns int.MinValue when the bound consists only of zero-length edges; otherwise returns
      /// the InsertEdge result.
      /// </summary>
      private int InsertBound(int startIndex, Edge previous, Edge edge) {
        edge = SkipZeroLengthEdges(previous, edge);
        int index = int.MinValue;
        if (edge != null) {
          index = InsertEdge(startIndex, edge);
          if (index < 0) {
            horizontalLineEdgeCount++;
          }
        }
        return index;
      }

      /// <summary>
      /// Walks up the bound past zero-length edges, handing each one's side to its successor. On
      /// the clip boundary, each such edge also writes its point into an output: it reuses the
      /// previous edge's output when there is one and otherwise opens a chain, so repeated vertices
      /// stay in the result. Returns the first edge with length, or null.
      /// </summary>
      private Edge SkipZeroLengthEdges(Edge previous, Edge edge) {
        while (edge != null && edge.IsZeroLength) {
          if (edge.nextInBound != null) {
            edge.nextInBound.side = edge.side;
          }
          if (IsOnClipBoundary) {
            if (edge.Output == null) {
              if (previous != null && previous.Output != null) {
                edge.Output = previous.Output;
              } else {
                PolylineChain chain = new PolylineChain(edge.pathKind.IsClosed);
                chain.listNode = polylineChains.AddLast(chain);
                OutputSide output;
                if (!edge.isAscending) {
                  output = new FrontSide(chain);
                } else {
                  output = new BackSide(chain);
                }
                edge.Output = output;
                edge.AddPoint(edge.bottom);
              }
            }
            edge.AddPoint(edge.top);
          }
          previous = edge;
          edge = edge.nextInBound;
        }
        return edge;
      }

      /// <summary>
      /// Area edges: the output is reset; if the edge bounds its region and the operation accepts
      /// it for the inside state, it pairs with the pending join or becomes the pending one. Line
      /// edges: an edge without output starts one when it lies inside, and an edge with output that
      /// is no longer inside adds its current point, marks its chain open and drops the output. A
      /// subject edge left without output sets clipped.
      /// </summary>
      private void ProcessEdgeOutput(Edge edge, ref PendingJoin join) {
        if (edge.pathKind.IsArea) {
          edge.Output = null;
          bool inside = insideBefore;
          if (edge.side != 0 &&
              (fillMode == PolygonFillMode.NonZero
                 ? clipOperation.IsEdgeContributingFillModeNonZero(inside)
                 : clipOperation.IsEdgeContributingFillModeEvenOdd(inside))) {
            if (join == null) {
              join = edgeJoin;
              edgeJoin.edge = edge;
            } else {
              if (join.Join(this, edge, inside)) {
                AddCurrentPoint(edge);
              }
              join = null;
            }
          } else if (!edge.isClip) {
            clipped = true;
          }
          // Remembered so that a coincident line edge right after it counts as inside; see
          // IsLineInside.
          previousContributingEdge = edge.side == 0 ? null : edge;
          return;
        }
        if (edge.Output == null) {
          if (IsLineInside(edge)) {
            OutputSide output;
            // The edge before this one in bound order: previous when ascending, next when
            // descending.
            Edge below = edge.isAscending ? edge.previous : edge.next;
            // When output starts exactly at this edge's bottom vertex and the edge below already
            // has output, that chain is continued. A change of direction means the other end of
            // the chain, hence Opposite.
            if (currentX == edge.bottom.X && currentY == edge.bottom.Y && below != null && below.Output != null) {
              output = edge.isAscending == below.isAscending ? below.Output : below.Output.Opposite();
            } else {
              // New chains are a FrontSide for descending edges and a BackSide for ascending ones,
              // so points are prepended or appended in path order.
              PolylineChain chain = new PolylineChain(edge.pathKind.IsClosed);
              chain.AddLast(edge.PointAt(currentX, currentY));
              chain.listNode = polylineChains.AddLast(chain);
              OutputSide side;
              if (!edge.isAscending) {
                side = new FrontSide(chain);
              } else {
                side = new BackSide(chain);
              }
              output = side;
              // The chain keeps the polyline's closed flag only when it starts at the bottom
              // vertex with no same-direction edge below, that is at a local minimum or open end
              // of the path. Any other start point makes it open.
              if (edge.bottom.X != currentX || edge.bottom.Y != currentY || below != null && below.isAscending == edge.isAscending) {
                chain.closed = false;
              }
            }
            edge.Output = output;
          } else if (!edge.isClip) {
            clipped = true;
          }
        } else if (!IsLineInside(edge)) {
          // Leaving the region: the exit point ends this piece, and a chain that has been cut can
          // no longer be a closed polyline.
          edge.AddPoint(edge.PointAt(currentX, currentY));
          ((PolylineChain)edge.Output.chain).closed = false;
          edge.Output = null;
          if (!edge.isClip) {
            clipped = true;
          }
        }
        // Only a run of coincident edges keeps the remembered area edge.
        if (!edge.isCoincident) {
          previousContributingEdge = null;
        }
      }

      /// <summary>
      /// A line is inside when the state before it is inside the clip, or when it coincides with a
      /// clip area edge just before it that still bounds the region; this keeps lines lying on the
      /// clip boundary.
      /// </summary>
      private bool IsLineInside(Edge edge) {
        if (insideBefore) return true;
        return edge.isCoincident && previousContributingEdge != null && previousContributingEdge.isClip && previousContributingEdge.side != 0;
      }

      /// <summary>
      /// Horizontal edges go to horizontalEdges and return -index-2, always at most -2, so callers
      /// can tell them from positions in nextActiveEdges; a negative startIndex means insert at
      /// -startIndex. With a non-negative startIndex, a horizontal is placed before the first
      /// listed horizontal for which ResolveCoincidence returns true, or else at the end. Other
      /// edges are placed, searching from startIndex, before the first active edge reported right
      /// of them at the same X, and their top Y is scheduled.
      /// </summary>
      private int InsertEdge(int startIndex, Edge edge) {
        edge.isCoincident = false;
        if (edge.IsHorizontal) {
          int index;
          if (startIndex >= 0) {
            bool inserted = false;
            index = int.MinValue;
            for (int i = 0; i < horizontalEdges.Count; i++) {
              if (horizontalEdges[i].ResolveCoincidence(clipOperation, edge)) {
                inserted = true;
                horizontalEdges.Insert(i, edge);
                index = i;
                break;
              }
            }
            if (!inserted) {
              index = horizontalEdges.Count;
              horizontalEdges.Insert(index, edge);
            }
          } else {
            index = -startIndex;
            horizontalEdges.Insert(index, edge);
          }
          if (edge.pathKind.IsLine) {
            horizontalLineEdgeCount++;
          }
          // Queues a stop at the horizontal's right end so that ProcessHorizontals can finish it
          // there.
          events.InsertIfAbsent(new PositionEvent(edge.top.X));
          return -index - 2;
        }
        // A new edge starts at its bottom point, which lies on the current column.
        edge.currentX = edge.bottom.X;
        bool found = false;
        int position = -1;
        int count = nextActiveEdges.Count;
        if (startIndex < 0) startIndex = 0;
        for (int i = startIndex; i < count; i++) {
          if (nextActiveEdges[i].IsRightOfAtSameX(clipOperation, edge)) {
            position = i;
            nextActiveEdges.Insert(position, edge);
            found = true;
            break;
          }
        }
        if (!found) {
          position = count;
          nextActiveEdges.Add(edge);
        }
        scanLines.InsertIfAbsent(edge.top.Y);
        return position;
      }

      /// <summary>
      /// Crosses one edge from left to right. insideAfter becomes whether this edge lies inside the
      /// other region (clip edges test the subject winding, subject edges the clip winding), while
      /// insideBefore takes over the value for the previous edge. The side is computed from the
      /// winding before the crossing. EvenOdd flips the parity; NonZero stores the left winding on
      /// the edge and then decrements it for ascending edges and increments it otherwise. Line
      /// edges change no winding and get no side here.
      /// </summary>
      private void UpdateWinding(Edge edge) {
        insideBefore = insideAfter;
        if (edge.isClip) {
          insideAfter = IsInsideSubject;
          UpdateSide(edge);
          if (fillMode == PolygonFillMode.EvenOdd) {
            clipWinding = 1 - clipWinding;
            return;
          }
          edge.windingCount = clipWinding;
          edge.otherWindingCount = subjectWinding;
          if (edge.isAscending) {
            clipWinding--;
            return;
          }
          clipWinding++;
          return;
        }
        insideAfter = IsInsideClip;
        if (!edge.pathKind.IsArea) return;
        UpdateSide(edge);
        if (fillMode == PolygonFillMode.EvenOdd) {
          subjectWinding = 1 - subjectWinding;
          return;
        }
        edge.windingCount = subjectWinding;
        edge.otherWindingCount = clipWinding;
        if (edge.isAscending) {
          subjectWinding--;
          return;
        }
        subjectWinding++;
      }

      private void ProcessIntersections() {
        FindIntersections();
        HandleIntersections();
      }

      /// <summary>
      /// Recomputes every active edge's X at the new scanline and insertion-sorts the edges from
      /// the right into nextActiveEdges. Each placed edge that the incoming edge no longer sorts
      /// after has been passed by it, so the pair crossed. Example: with old order [A, B], if B
      /// lies left of A at the new Y, an Intersection(B, A, 1, 0) is recorded and the new order
      /// becomes [B, A]. Edges that are adjacent in their path never count as crossing.
      /// </summary>
      private void FindIntersections() {
        nextActiveEdges.Clear();
        intersections.Clear();
        for (int index = 0; index < activeEdges.Count; index++) {
          Edge edge = activeEdges[index];
          edge.UpdateCurrentX(currentY);
          bool inserted = false;
          for (int otherIndex = nextActiveEdges.Count - 1; otherIndex >= 0; otherIndex--) {
            Edge other = nextActiveEdges[otherIndex];
            if (edge.SortsAfter(other) || edge.next == other || other.next == edge) {
              nextActiveEdges.Insert(otherIndex + 1, edge);
              inserted = true;
              break;
            }
            // Crossings between two line edges are not computed, so lines never affect each other.
            if (edge.pathKind.IsArea || other.pathKind.IsArea) {
              double[] parameters1, parameters2;
              Segment2D segment1 = edge.ToSegment();
              Segment2D segment2 = other.ToSegment();
              if (Segment2D.GetIntersectionParameters(segment1, segment2, out parameters1, out parameters2)) {
                // A single intersection strictly inside both segments is a crossing; contact at an
                // endpoint, or an overlap yielding more parameters, is a touch.
                if (parameters1.Length == 1) {
                  double t1 = parameters1[0];
                  double t2 = parameters2[0];
                  if (t1 > 0d && t1 < 1d && t2 > 0d && t2 < 1d) {
                    // The tag is interpolated along other when other is a line and along edge
                    // otherwise, so in a line-area crossing the line always supplies the tag.
                    if (other.pathKind.IsLine) {
                      Point2DT<T> point = new Point2DT<T>(new Point2D(segment2.Start + t2 * segment2.GetDelta()), other.bottom.Tag.Interpolate(other.top.Tag, t2));
                      intersections.Add(new Intersection(edge, other, index, otherIndex, point));
                    } else {
                      Point2DT<T> point = new Point2DT<T>(new Point2D(segment1.Start + t1 * segment1.GetDelta()), edge.bottom.Tag.Interpolate(edge.top.Tag, t1));
                      intersections.Add(new Intersection(edge, other, index, otherIndex, point));
                    }
                  } else {
                    HandleTouch(edge, other);
                  }
                } else {
                  HandleTouch(edge, other);
                }
              }
            }
          }
          if (!inserted) {
            nextActiveEdges.Insert(0, edge);
          }
        }
        // Sorted from bottom to top so that crossings are applied in sweep order.
        intersections.Sort(intersectionComparer);
        List<Edge> edges = activeEdges;
        activeEdges = nextActiveEdges;
        nextActiveEdges = edges;
      }

      /// <summary>
      /// Applies each crossing in sorted order. Two area edges update their outputs, sides and
      /// windings according to the intersection type. A line edge and an area edge go to
      /// HandleLineCrossing, with enteringSide chosen by which of the two moved left. Afterwards,
      /// any subject edge without output marks the run as clipped.
      /// </summary>
      private void HandleIntersections() {
        if (intersections.Count == 0) return;
        foreach (Intersection intersection in intersections) {
          Edge edge1 = intersection.edge1;
          Edge edge2 = intersection.edge2;
          Point2DT<T> point = intersection.point;
          bool bothAreas = edge1.pathKind.IsArea && edge2.pathKind.IsArea;
          if (bothAreas) {
            QUAVIRA.Math.Geometry.GarlaviaClipping.IntersectionType intersectionType;
            if (fillMode == PolygonFillMode.NonZero) {
              // Under NonZero, two edges of the same source are always treated as a plain
              // left-and-right crossing, and a pair in which either edge has no side is only
              // rewound.
              if (edge1.isClip == edge2.isClip) {
                intersectionType = QUAVIRA.Math.Geometry.GarlaviaClipping.IntersectionType.LeftAndRightIntersection;
              } else if (edge1.side == 0 || edge2.side == 0) {
                intersectionType = QUAVIRA.Math.Geometry.GarlaviaClipping.IntersectionType.None;
                UpdateWindingNonZero(edge1, edge2);
              } else {
                intersectionType = intersection.GetIntersectionType(clipOperation);
              }
            } else {
              intersectionType = intersection.GetIntersectionType(clipOperation);
            }
            switch (intersectionType) {
              case QUAVIRA.Math.Geometry.GarlaviaClipping.IntersectionType.LeftAndRightIntersection:
                if (edge2.Output != null && edge1.Output != null) {
                  if (edge1.Output.IsBack) {
                    MergeAt(edge2, edge2.Output, edge1, point);
                    if (fillMode == PolygonFillMode.EvenOdd) {
                      if (edge1.isClip == edge2.isClip) {
                        edge1.SwapSides(edge2);
                      }
                      StartRegionAtIntersection(edge1, edge2, point);
                      break;
                    }
                    UpdateWindingNonZero(edge1, edge2);
                    if (edge1.side != 0 &&
                        clipOperation.IsEdgeContributingFillModeNonZero(edge1.IsInsideOther ^ (edge1.isClip ? subjectReverse : clipReverse))) {
                      StartRegionAtIntersection(edge1, edge2, point);
                      break;
                    }
                    edge1.Output = null;
                    edge2.Output = null;
                    break;
                  }
                  if (fillMode == PolygonFillMode.EvenOdd) {
                    edge1.Output.AddPointIfNew(point);
                    edge2.Output.AddPointIfNew(point);
                    edge1.SwapOutputs(edge2);
                    if (edge1.isClip == edge2.isClip) {
                      edge1.SwapSides(edge2);
                    }
                    break;
                  }
                  UpdateWindingNonZero(edge1, edge2);
                  if (edge1.side != 0 &&
                      clipOperation.IsEdgeContributingFillModeNonZero(edge1.IsInsideOther ^ (edge1.isClip ? subjectReverse : clipReverse))) {
                    edge1.Output.AddPointIfNew(point);
                    edge2.Output.AddPointIfNew(point);
                    edge1.SwapOutputs(edge2);
                    break;
                  }
                  MergeAt(edge2, edge2.Output, edge1, point);
                  break;
                }
                if (edge1.Output == null && edge2.Output == null) {
                  if (fillMode == PolygonFillMode.EvenOdd) {
                    if (edge1.isClip == edge2.isClip) {
                      edge1.SwapSides(edge2);
                    }
                    break;
                  }
                  UpdateWindingNonZero(edge1, edge2);
                  bool inside;
                  if (edge1.side == 0 ||
                      !clipOperation.IsEdgeContributingFillModeNonZero(inside = edge1.IsInsideOther ^ (edge1.isClip ? subjectReverse : clipReverse))) {
                    break;
                  }
                  RegionChain chain = NewRegionChain();
                  AssignOutputSides(chain, edge1, edge2, inside);
                  edge2.AddPoint(point);
                  break;
                }
                CrossWithOutput(edge1, edge2, point);
                break;
              case QUAVIRA.Math.Geometry.GarlaviaClipping.IntersectionType.LocalMaximum:
                MergeAt(edge2, edge2.Output, edge1, point);
                if (fillMode == PolygonFillMode.NonZero) {
                  UpdateWindingNonZero(edge1, edge2);
                }
                break;
              case QUAVIRA.Math.Geometry.GarlaviaClipping.IntersectionType.LeftIntersection:
                edge1.Output.AddPointIfNew(point);
                edge1.SwapOutputs(edge2);
                if (fillMode == PolygonFillMode.NonZero) {
                  UpdateWindingNonZero(edge1, edge2);
                }
                break;
              case QUAVIRA.Math.Geometry.GarlaviaClipping.IntersectionType.RightIntersection:
                edge2.Output.AddPointIfNew(point);
                edge1.SwapOutputs(edge2);
                if (fillMode == PolygonFillMode.NonZero) {
                  UpdateWindingNonZero(edge1, edge2);
                }
                break;
              case QUAVIRA.Math.Geometry.GarlaviaClipping.IntersectionType.LocalMinimum:
                if (fillMode == PolygonFillMode.NonZero) {
                  UpdateWindingNonZero(edge1, edge2);
                }
                StartRegion(edge1, edge2, point);
                break;
            }
          } else {
            // edge1 was right of edge2 before the crossing and is left of it after. A line moving
            // left enters an area that lies left of the area edge (side 2); a line moving right
            // enters across side 1.
            if (edge1.pathKind.IsLine) {
              HandleLineCrossing(intersection, edge1, edge2, 2);
            } else {
              HandleLineCrossing(intersection, edge2, edge1, 1);
            }
          }

          if (!edge1.isClip && edge1.Output == null) {
            clipped = true;
          }
          if (!edge2.isClip && edge2.Output == null) {
            clipped = true;
          }
        }
      }

      /// <summary>
      /// Gives two edges opposite ends of one chain; GetOutputPolygonSide, from edge2's side and
      /// the inside state, decides which edge gets the back.
      /// </summary>
      public void AssignOutputSides(RegionChain chain, Edge edge1, Edge edge2, bool inside) {
        if (clipOperation.GetOutputPolygonSide(edge2.side, inside) == 2) {
          edge2.Output = new BackSide(chain);
          edge1.Output = new FrontSide(chain);
          return;
        }
        edge2.Output = new FrontSide(chain);
        edge1.Output = new BackSide(chain);
      }

      /// <summary>
      /// Opens a new region chain at a crossing, with edge1 on the front and edge2 on the back.
      /// </summary>
      private void StartRegionAtIntersection(Edge edge1, Edge edge2, Point2DT<T> point) {
        RegionChain chain = NewRegionChain();
        edge1.Output = new FrontSide(chain);
        edge2.Output = new BackSide(chain);
        edge1.Output.AddPointIfNew(point);
      }

      /// <summary>
      /// Does nothing when the area edge bounds nothing. Entering starts a new open chain at the
      /// crossing point, oriented by the line's direction. Leaving adds the crossing point to the
      /// line's chain, marks it open and drops the output.
      /// </summary>
      private void HandleLineCrossing(Intersection intersection, Edge line, Edge area, int enteringSide) {
        if (area.side == 0) return;
        if (area.side == enteringSide) {
          PolylineChain chain = new PolylineChain(false);
          OutputSide output;
          if (!line.isAscending) {
            output = new FrontSide(chain);
          } else {
            output = new BackSide(chain);
          }
          line.Output = output;
          chain.AddLast(intersection.point);
          chain.listNode = polylineChains.AddLast(chain);
          return;
        }
        line.AddPoint(intersection.point);
        ((PolylineChain)line.Output.chain).closed = false;
        line.Output = null;
      }

      /// <summary>
      /// Starts a region at a local-minimum crossing, taking the inside state from the other
      /// region's winding.
      /// </summary>
      public RegionChain StartRegion(Edge edge1, Edge edge2, Point2DT<T> point) {
        RegionChain chain = NewRegionChain();
        chain.AddLast(point);
        AssignOutputSides(chain, edge1, edge2, edge1.isClip ? IsInsideSubject : IsInsideClip);
        return chain;
      }

      /// <summary>
      /// Splices chain2's nodes into chain1: before its head when output1 is the front, after its
      /// tail otherwise, and adds the counts. chain2's own fields are not changed.
      /// </summary>
      public void JoinChains(Edge edge1, OutputSide output1, Edge edge2, OutputSide output2) {
        OutputChain chain1 = output1.chain;
        OutputChain chain2 = output2.chain;
        if (output1.IsFront) {
          chain2.tail.next = chain1.head;
          chain1.head = chain2.head;
        } else {
          chain1.tail.next = chain2.head;
          chain1.tail = chain2.tail;
        }
        chain1.count += chain2.count;
      }

      /// <summary>
      /// Joins the chain arriving with edge2 onto edge1's chain where the two meet. It is appended
      /// after the tail when edge1 ascends, whose output is a back side, and prepended otherwise.
      /// An open piece makes the joined chain open. The far-end edge of chain2 is then given
      /// edge1's output, which attaches it as that end of chain1.
      /// </summary>
      public void JoinLineChains(Edge edge1, Edge edge2) {
        PolylineChain chain1 = (PolylineChain)edge1.Output.chain;
        PolylineChain chain2 = (PolylineChain)edge2.Output.chain;
        if (edge1.isAscending) {
          chain1.tail.next = chain2.head;
          chain1.tail = chain2.tail;
        } else {
          chain2.tail.next = chain1.head;
          chain1.head = chain2.head;
        }
        chain1.count += chain2.count;
        if (!chain2.closed) {
          chain1.closed = false;
        }
        RedirectEdge(edge2, chain2, edge1.Output);
      }

      /// <summary>
      /// Finds the edge holding the other end of chain and gives it output; GetOtherEdge throws
      /// when edge is attached to neither end.
      /// </summary>
      private static void RedirectEdge(Edge edge, OutputChain chain, OutputSide output) {
        Edge other = chain.GetOtherEdge(edge);
        if (other != null) {
          other.Output = output;
        }
      }

      /// <summary>
      /// Adds the point where output's attached edge meets the current position, then merges.
      /// </summary>
      public void CloseAtCurrentPoint(Edge edge1, OutputSide output, Edge edge2) {
        output.AddPoint(output.Edge.PointAt(currentX, currentY));
        Merge(edge1, output, edge2);
      }

      /// <summary>
      /// Adds point unless either output already ends with it, then merges.
      /// </summary>
      public void MergeAt(Edge edge1, OutputSide output, Edge edge2, Point2DT<T> point) {
        if (!output.EndsWith(point) && !edge2.Output.EndsWith(point)) {
          output.AddPoint(point);
        }
        Merge(edge1, output, edge2);
      }

      /// <summary>
      /// Two outputs of the same chain meeting close it, and the chain is added to finishedChains.
      /// Different chains are spliced together and the far edge of the absorbed chain is
      /// redirected. Both edges lose their outputs in either case.
      /// </summary>
      private void Merge(Edge edge1, OutputSide output, Edge edge2) {
        if (output != null && edge2.Output != null) {
          if (output.chain == edge2.Output.chain) {
            AddFinishedChain(output.chain);
          } else {
            OutputChain otherChain = edge2.Output.chain;
            JoinChains(edge1, output, edge2, edge2.Output);
            RedirectEdge(edge2, otherChain, output);
          }
        }
        edge1.Output = null;
        edge2.Output = null;
      }

      /// <summary>
      /// Same as Merge, for outputs recorded during a column; the edges' Output fields are left
      /// unchanged.
      /// </summary>
      private void MergePending(Edge edge1, OutputSide output1, Edge edge2, OutputSide output2, Point2DT<T> point) {
        if (!output1.EndsWith(point) && !output2.EndsWith(point)) {
          output1.AddPoint(point);
        }
        if (output1.chain == output2.chain) {
          AddFinishedChain(output1.chain);
          return;
        }
        OutputChain otherChain = output2.chain;
        JoinChains(edge1, output1, edge2, output2);
        RedirectEdge(edge2, otherChain, output1);
      }

      /// <summary>
      /// Places the next edge of a bound once its predecessor has reached its top. A horizontal is
      /// inserted after the nearest horizontal, scanning down from lastIndex, for which
      /// ResolveCoincidence returns true, or at the front otherwise; it is counted, gets a
      /// PositionEvent at its right end, and -1 is returned. Other edges go into nextActiveEdges by
      /// X and schedule their top Y.
      /// </summary>
      internal int InsertNextBoundEdge(Edge edge, int lastIndex) {
        if (edge.IsHorizontal) {
          bool inserted = false;
          for (int index = lastIndex; index >= 0; index--) {
            if (edge.ResolveCoincidence(clipOperation, horizontalEdges[index])) {
              inserted = true;
              horizontalEdges.Insert(index + 1, edge);
              break;
            }
          }
          if (!inserted) {
            horizontalEdges.Insert(0, edge);
          }
          if (edge.pathKind.IsLine) {
            horizontalLineEdgeCount++;
          }
          events.InsertIfAbsent(new PositionEvent(edge.top.X));
          if (edge.isClip) {
            horizontalClipEdgeCount++;
          }
          return -1;
        }
        edge.currentX = edge.bottom.X;
        int position = InsertIntoNextActive(edge);
        scanLines.InsertIfAbsent(edge.top.Y);
        return position;
      }

      /// <summary>
      /// NonZero: any nonzero winding, XORed with the reverse flag. EvenOdd: odd parity, with any
      /// reversal already folded into the starting parity.
      /// </summary>
      private bool IsInsideClip {
        get {
          if (fillMode == PolygonFillMode.NonZero) {
            return (clipWinding != 0) ^ clipReverse;
          }
          return (clipWinding & 1) != 0;
        }
      }

      private bool IsInsideSubject {
        get {
          if (fillMode == PolygonFillMode.NonZero) {
            return (subjectWinding != 0) ^ subjectReverse;
          }
          return (subjectWinding & 1) != 0;
        }
      }

      /// <summary>
      /// Scans from the right end and inserts after the first edge this one is right of, or at
      /// index 0 if there is none, and returns the position.
      /// </summary>
      internal int InsertIntoNextActive(Edge edge) {
        edge.isCoincident = false;
        bool inserted = false;
        int position = -1;
        for (int index = nextActiveEdges.Count - 1; index >= 0; index--) {
          if (edge.IsRightOf(clipOperation, nextActiveEdges[index])) {
            position = index + 1;
            nextActiveEdges.Insert(position, edge);
            inserted = true;
            break;
          }
        }
        if (!inserted) {
          position = 0;
          nextActiveEdges.Insert(0, edge);
        }
        return position;
      }

      /// <summary>
      /// Area edges that meet only at an endpoint or overlap drop their outputs. EvenOdd flips the
      /// sides of a same-source pair; NonZero rewinds the pair.
      /// </summary>
      protected virtual void HandleTouch(Edge edge1, Edge edge2) {
        edge1.Output = null;
        edge2.Output = null;
        if (fillMode == PolygonFillMode.EvenOdd) {
          SwapSidesEvenOdd(edge1, edge2);
          return;
        }
        UpdateWindingNonZero(edge1, edge2);
      }

      /// <summary>
      /// Rewinds the pair, and stops if either edge had no side before and has none after.
      /// Otherwise the crossing point goes to whichever output exists, and the two outputs trade
      /// places.
      /// </summary>
      private void CrossWithOutput(Edge edge1, Edge edge2, Point2DT<T> point) {
        byte side1 = edge1.side;
        byte side2 = edge2.side;
        UpdateWindingNonZero(edge1, edge2);
        if (side1 == 0 && edge1.side == 0) return;
        if (side2 == 0 && edge2.side == 0) return;
        if (edge1.Output != null) {
          edge1.Output.AddPointIfNew(point);
        } else {
          edge2.Output.AddPointIfNew(point);
        }
        edge1.SwapOutputs(edge2);
      }

      /// <summary>
      /// Recomputes windings after edge1 has passed edge2 from the right. Different sources: each
      /// edge's other-region winding becomes the other edge's own winding, with edge2's adjusted
      /// for crossing edge1. Same source: edge1 takes edge2's winding, edge2 gets it minus 1 if
      /// edge1 ascends and plus 1 otherwise, and both sides are recomputed. Example, not reversed:
      /// edge2 winding 0 and edge1 ascending give edge1 winding 0 and side 1, and edge2 winding -1
      /// with side 2 if descending, else 0.
      /// </summary>
      private void UpdateWindingNonZero(Edge edge1, Edge edge2) {
        if (edge1.isClip != edge2.isClip) {
          edge1.otherWindingCount = edge2.windingCount;
          edge2.otherWindingCount = edge1.windingCount;
          if (edge1.isAscending) {
            edge2.otherWindingCount--;
          } else {
            edge2.otherWindingCount++;
          }
          return;
        }
        bool reverse = edge1.isClip ? clipReverse : subjectReverse;
        edge1.windingCount = edge2.windingCount;
        edge1.SetSideNonZero(edge1.windingCount, reverse);
        edge2.windingCount = edge1.windingCount;
        if (edge1.isAscending) {
          edge2.windingCount--;
        } else {
          edge2.windingCount++;
        }
        edge2.SetSideNonZero(edge2.windingCount, reverse);
      }

      private void SwapSidesEvenOdd(Edge edge1, Edge edge2) {
        if (IsSameSource(edge1, edge2)) {
          edge1.FlipSide();
          edge2.FlipSide();
        }
      }

      public bool IsSameSource(Edge edge1, Edge edge2) {
        bool same = edge1.isClip == edge2.isClip;
        return same;
      }

      /// <summary>
      /// Chain indices count up from 1 for the life of the state.
      /// </summary>
      internal RegionChain NewRegionChain() {
        return new RegionChain { index = nextChainIndex++ };
      }

      internal void AddFinishedChain(OutputChain chain) {
        finishedChains.Add(chain);
      }

      /// <summary>
      /// Adds the edge's point at the current column and scanline, with an interpolated tag.
      /// </summary>
      internal void AddCurrentPoint(Edge edge) {
        edge.AddPoint(edge.PointAt(currentX, currentY));
      }

      internal void AddPoint(Edge edge, Point2DT<T> point) {
        edge.AddPoint(point);
      }
    }

    /// <summary>
    /// The state this clipper uses. Before the base scanline and horizontal passes, it moves line
    /// bounds past zero-length edges that start where an edge ends, and it handles touches between
    /// line and area edges itself.
    /// </summary>
    internal class LineClipperState : ClipperState {
      public LineClipperState(IGarlaviaClipOperation clipOperation, PolygonFillMode fillMode, bool clipReverse)
        : base(clipOperation, fillMode, clipReverse) {
      }

      /// <summary>
      /// For each line edge ending on this scanline, the active slot moves to the last zero-length
      /// edge that follows it. When the edge has output, each skipped vertex is appended and the
      /// output and side are carried along, so a repeated vertex reaches the chain once per
      /// occurrence. The base pass then sees that zero-length edge end here and continues its
      /// bound.
      /// </summary>
      protected override void ProcessScanLine() {
        int count = activeEdges.Count;
        for (int index = 0; index < count; index++) {
          Edge edge = activeEdges[index];
          if (!edge.pathKind.IsLine) continue;
          if (edge.top.Y != currentY) continue;
          Edge next = edge.nextInBound;
          bool hasOutput = edge.Output != null;
          while (next != null && next.IsZeroLength) {
            if (hasOutput) {
              edge.AddPoint(next.bottom);
              next.side = edge.side;
              next.Output = edge.Output;
              next.currentX = next.bottom.X;
            }
            activeEdges[index] = next;
            next = next.nextInBound;
          }
        }
        base.ProcessScanLine();
      }

      /// <summary>
      /// The same handling for horizontal line edges whose right end the sweep has reached.
      /// </summary>
      internal override void ProcessHorizontals() {
        for (int index = 0; index < horizontalEdges.Count; index++) {
          Edge edge = horizontalEdges[index];
          if (!edge.pathKind.IsLine) continue;
          if (!(edge.top.X <= currentX)) continue;
          Edge next = edge.nextInBound;
          bool hasOutput = edge.Output != null;
          while (next != null && next.IsZeroLength) {
            if (hasOutput) {
              edge.AddPoint(next.bottom);
              next.side = edge.side;
              next.Output = edge.Output;
              next.currentX = next.bottom.X;
            }
            horizontalEdges[index] = next;
            next = next.nextInBound;
          }
        }
        base.ProcessHorizontals();
      }

      protected override void HandleTouch(Edge edge1, Edge edge2) {
        if (edge1.pathKind.IsArea && edge2.pathKind.IsArea) {
          base.HandleTouch(edge1, edge2);
          return;
        }
        HandleMixedTouch(edge1, edge2);
      }

      /// <summary>
      /// A line touching an area edge is passed on with enteringSide 1 when the area is edge1 and 2
      /// when it is edge2, the same rule as for crossings. Two line edges are ignored.
      /// </summary>
      private void HandleMixedTouch(Edge edge1, Edge edge2) {
        if (!edge1.pathKind.IsArea && !edge2.pathKind.IsArea) return;
        if (edge1.pathKind.IsArea) {
          HandleLineAtArea(edge2, edge1, 1);
          return;
        }
        HandleLineAtArea(edge1, edge2, 2);
      }

      /// <summary>
      /// Like HandleLineCrossing, but the point is taken from the line at the state's current X and
      /// Y, and leaving without an output does nothing.
      /// </summary>
      private void HandleLineAtArea(Edge line, Edge area, byte enteringSide) {
        if (area.side == 0) return;
        if (area.side == enteringSide) {
          PolylineChain chain = new PolylineChain(false);
          OutputSide output;
          if (!line.isAscending) {
            output = new FrontSide(chain);
          } else {
            output = new BackSide(chain);
          }
          line.Output = output;
          line.AddPoint(line.PointAt(currentX, currentY));
          chain.listNode = polylineChains.AddLast(chain);
          return;
        }
        if (line.Output == null) return;
        line.AddPoint(line.PointAt(currentX, currentY));
        ((PolylineChain)line.Output.chain).closed = false;
        line.Output = null;
      }
    }

    #region nested types

    /// <summary>
    /// A List whose Push appends without ordering; the sorted subclasses keep their order through
    /// binary-search inserts.
    /// </summary>
    internal class StackList<TItem> : List<TItem> {
      public void Push(TItem item) {
        base.Add(item);
      }
    }

    /// <summary>
    /// Keeps scanline Ys in descending order, so the smallest is at the end and Pop only removes
    /// the last element.
    /// </summary>
    internal class ScanLineStack : StackList<double> {
      /// <summary>
      /// Throws if y is already present.
      /// </summary>
      public void InsertUnique(double y) {
        int index = FindInsertIndex(y);
        if (index >= 0) {
          Insert(index, y);
          return;
        }
        throw new Exception("Value already present.");
      }

      public void InsertIfAbsent(double y) {
        int index = FindInsertIndex(y);
        if (index >= 0) {
          Insert(index, y);
        }
      }

      /// <summary>
      /// Binary search in the descending list; returns the insert index, or -1 for an exact
      /// duplicate. Example: [5, 3, 1] and y = 2 give index 2, which produces [5, 3, 2, 1].
      /// </summary>
      private int FindInsertIndex(double y) {
        int low = 0;
        int high = Count - 1;
        while (low <= high) {
          int middle = low + ((high - low) >> 1);
          double value = base[middle];
          if (y > value) {
            high = middle - 1;
          } else if (y < value) {
            low = middle + 1;
          } else {
            return -1;
          }
        }
        return low;
      }

      /// <summary>
      /// Returns null when the stack is empty.
      /// </summary>
      public double? Pop() {
        int count = Count;
        if (count == 0) {
          return null;
        }
        int index = count - 1;
        double y = base[index];
        RemoveAt(index);
        return y;
      }
    }

    /// <summary>
    /// Keeps events sorted descending by X and then by Priority, so Pop yields the smallest X, and
    /// at equal X first PositionEvents (0), then the EdgeEvent (1), then a LocalMinimum (2). Events
    /// equal in both keys count as duplicates.
    /// </summary>
    internal class ScanEventQueue : StackList<ScanEvent> {
      public void InsertUnique(ScanEvent scanEvent) {
        int index = FindInsertIndex(scanEvent);
        if (index >= 0) {
          base.Insert(index, scanEvent);
          return;
        }
        throw new Exception("Value already present.");
      }

      public void InsertIfAbsent(ScanEvent scanEvent) {
        int index = FindInsertIndex(scanEvent);
        if (index >= 0) {
          base.Insert(index, scanEvent);
        }
      }

      private int FindInsertIndex(ScanEvent scanEvent) {
        int low = 0;
        int high = Count - 1;
        double x = scanEvent.X;
        int priority = scanEvent.Priority;
        while (low <= high) {
          int middle = low + ((high - low) >> 1);
          ScanEvent item = base[middle];
          double itemX = item.X;
          if (x > itemX) {
            high = middle - 1;
          } else if (x < itemX) {
            low = middle + 1;
          } else if (priority > item.Priority) {
            high = middle - 1;
          } else if (priority < item.Priority) {
            low = middle + 1;
          } else {
            return -1;
          }
        }
        return low;
      }

      public ScanEvent Pop() {
        int count = Count;
        if (count == 0) {
          return null;
        }
        int index = count - 1;
        ScanEvent scanEvent = base[index];
        RemoveAt(index);
        return scanEvent;
      }
    }

    /// <summary>
    /// One segment of a path, stored from bottom to top whatever the path direction; isAscending
    /// records whether the path runs bottom to top. previous and next follow the path, and
    /// nextInBound points to the edge that continues the bound upward.
    /// </summary>
    internal class Edge {
      public PathKind pathKind;
      private OutputSide output;
      public Point2DT<T> bottom;
      public Point2DT<T> top;
      public Edge previous;
      public Edge next;
      public Edge nextInBound;
      /// <summary>
      /// Change of X per unit of Y; positive infinity for horizontal and zero-length edges.
      /// </summary>
      private double inverseSlope;
      public double currentX;
      /// <summary>
      /// 0 when the edge does not bound its region; otherwise 1 or 2, as set by SetSideEvenOdd or
      /// SetSideNonZero and by later swaps.
      /// </summary>
      public byte side;
      public bool isAscending;
      public bool isClip;
      /// <summary>
      /// Set on the edge sorted right of a collinear neighbour; see ResolveCoincidence.
      /// </summary>
      public bool isCoincident;
      /// <summary>
      /// Used under NonZero: the winding of the edge's own region to its left, and of the other
      /// region.
      /// </summary>
      public int windingCount;
      public int otherWindingCount;

      public Edge(PathKind pathKind, bool isClip, Point2DT<T> bottom, Point2DT<T> top, bool isAscending) {
        this.pathKind = pathKind;
        this.isClip = isClip;
        this.bottom = bottom;
        this.top = top;
        this.isAscending = isAscending;
        ComputeInverseSlope();
      }

      /// <summary>
      /// Setting a non-null output attaches the edge to that end of the chain: firstEdge for a
      /// front, lastEdge for a back.
      /// </summary>
      public OutputSide Output {
        get {
          return output;
        }
        set {
          output = value;
          if (output != null) {
            output.AttachEdge(this);
          }
        }
      }

      public Edge Below {
        get {
          if (!isAscending) {
            return next;
          }
          return previous;
        }
      }

      public Edge Above {
        get {
          if (!isAscending) {
            return previous;
          }
          return next;
        }
      }

      public bool IsHorizontal {
        get {
          return bottom.Y == top.Y;
        }
      }

      public bool IsInsideOther {
        get {
          bool inside = otherWindingCount != 0;
          return inside;
        }
      }

      private void ComputeInverseSlope() {
        if (bottom.Position.Y != top.Position.Y) {
          inverseSlope = (top.X - bottom.X) / (top.Y - bottom.Y);
          return;
        }
        inverseSlope = double.PositiveInfinity;
      }

      /// <summary>
      /// Measured from the top point along the inverse slope.
      /// </summary>
      public void UpdateCurrentX(double y) {
        currentX = top.X + (y - top.Y) * inverseSlope;
      }

      /// <summary>
      /// Interpolates the tag at (x, y), taking the parameter from Y when |dx/dy| &lt; 1 and from X
      /// otherwise, whichever coordinate changes more. Example: bottom (0,0) and top (1,4) give an
      /// inverse slope of 0.25, so y = 2 gives t = 0.5.
      /// </summary>
      public Point2DT<T> PointAt(double x, double y) {
        double t;
        if (inverseSlope > -1d && inverseSlope < 1d) {
          t = (y - bottom.Y) / (top.Y - bottom.Y);
        } else {
          t = (x - bottom.X) / (top.X - bottom.X);
        }
        return new Point2DT<T>(new Point2D(x, y), bottom.Tag.Interpolate(top.Tag, t));
      }

      /// <summary>
      /// Compares current X first; only an exact tie falls back to the edge directions.
      /// </summary>
      public bool IsRightOf(IGarlaviaClipOperation clipOperation, Edge other) {
        if (currentX > other.currentX) {
          return true;
        }
        if (currentX == other.currentX) {
          return IsRightOfAtSameX(clipOperation, other);
        }
        return false;
      }

      public Vector2D Direction {
        get {
          return new Vector2D(top.X - bottom.X, top.Y - bottom.Y);
        }
      }

      /// <summary>
      /// Orders two edges through a common point by the sign of the cross product of their
      /// directions; collinear edges go to ResolveCoincidence.
      /// </summary>
      public bool IsRightOfAtSameX(IGarlaviaClipOperation clipOperation, Edge other) {
        double cross = Vector2D.CrossProduct(Direction, other.Direction);
        if (cross > 0d) {
          return true;
        }
        if (cross < 0d) {
          return false;
        }
        return ResolveCoincidence(clipOperation, other);
      }

      /// <summary>
      /// For collinear edges: an area edge sorts left of a line edge, and a subject area edge sorts
      /// left of a clip area edge; in every other case this edge sorts right. The edge placed right
      /// is the one flagged isCoincident.
      /// </summary>
      public bool ResolveCoincidence(IGarlaviaClipOperation clipOperation, Edge other) {
        if (pathKind.IsArea && (!other.pathKind.IsArea || (other.isClip && !isClip))) {
          other.isCoincident = true;
          return false;
        }
        isCoincident = true;
        return true;
      }

      /// <summary>
      /// Used by FindIntersections: a larger current X sorts after. At equal X, edges from the same
      /// bottom point count as sorted; otherwise the cross product decides, and zero also counts as
      /// sorted.
      /// </summary>
      public bool SortsAfter(Edge other) {
        if (currentX > other.currentX) {
          return true;
        }
        if (currentX != other.currentX) {
          return false;
        }
        if (bottom.X != other.bottom.X || bottom.Y != other.bottom.Y) {
          return Vector2D.CrossProduct(Direction, other.Direction) <= 0d;
        }
        return true;
      }

      public bool HasPositiveCross(Edge other) {
        bool positive = Vector2D.CrossProduct(Direction, other.Direction) > 0d;
        return positive;
      }

      public Segment2D ToSegment() {
        return new Segment2D(bottom.X, bottom.Y, top.X, top.Y);
      }

      public void AddPoint(Point2DT<T> point) {
        output.AddPoint(point);
      }

      public void SwapOutputs(Edge other) {
        OutputSide temp = Output;
        Output = other.Output;
        other.Output = temp;
      }

      /// <summary>
      /// A winding of 0 before the edge gives side 1 and any other gives 2; reverse swaps the two.
      /// </summary>
      public void SetSideEvenOdd(int windingCount, bool reverse) {
        if (windingCount == 0) {
          side = reverse ? (byte)2 : (byte)1;
          return;
        }
        side = reverse ? (byte)1 : (byte)2;
      }

      /// <summary>
      /// A winding of 0 before the edge gives side 1. A winding of 1 on an ascending edge, or -1 on
      /// a descending one, crosses back to 0 and gives 2. Any other value means the region lies on
      /// both sides and gives 0; for example, winding 2 gives 0. reverse swaps 1 and 2.
      /// </summary>
      public void SetSideNonZero(int windingCount, bool reverse) {
        if (windingCount == 0) {
          side = reverse ? (byte)2 : (byte)1;
          return;
        }
        if ((windingCount == 1 && isAscending) || (windingCount == -1 && !isAscending)) {
          side = reverse ? (byte)1 : (byte)2;
          return;
        }
        side = 0;
      }

      public void SwapSides(Edge other) {
        byte temp = side;
        side = other.side;
        other.side = temp;
      }

      /// <summary>
      /// Turns side 1 into 2 and 2 into 1.
      /// </summary>
      public void FlipSide() {
        side = (byte)(3 - side);
      }

      public override string ToString() {
        return string.Format(
          "{0} {1} - {2}, side {3}, x {4}, output {5}",
          isClip ? "clip" : "subject",
          bottom,
          top,
          side == 0 ? "none" : side == 1 ? "1" : "2",
          currentX,
          Output == null ? "none" : Output.ToString());
      }

      /// <summary>
      /// Called by the EdgeEvent when the sweep reaches this edge. An edge extending above the
      /// scanline is carried into nextActiveEdges. An edge ending here hands its side to the next
      /// edge of its bound, which takes its place, after a line records the shared vertex. A line
      /// with no next edge ends.
      /// </summary>
      internal void ProcessTop(ClipperState state, int index) {
        RegisterAtCurrentPoint(state);
        if (top.Y != state.currentY) {
          state.InsertIntoNextActive(this);
        } else if (nextInBound != null) {
          PassSideToNext();
          if (pathKind.IsLine && Output != null) {
            AddPoint(top);
          }
          state.InsertNextBoundEdge(nextInBound, state.horizontalEdges.Count - 1);
        } else if (pathKind.IsLine) {
          EndLine(state);
        }
        if (isClip) {
          state.crossedClipBoundary = true;
        }
      }

      /// <summary>
      /// Only area edges with output take part in the column's front/back bookkeeping.
      /// </summary>
      internal void RegisterAtCurrentPoint(ClipperState state) {
        if (!pathKind.IsArea || Output == null) return;
        if (Output.IsBack) {
          RegisterBack(state);
          return;
        }
        RegisterFront(state);
      }

      /// <summary>
      /// A front output stays open in the column until a back output closes it.
      /// </summary>
      public void RegisterFront(ClipperState state) {
        state.openFrontEdge = this;
        state.openFrontOutput = Output;
        state.joinEdge = null;
        state.lastFrontEdge = this;
        state.lastFrontOutput = Output;
      }

      /// <summary>
      /// A back that follows an open front closes the pair at the current point. Otherwise the
      /// first back seen in the column is kept for ProcessColumn's pending join.
      /// </summary>
      public void RegisterBack(ClipperState state) {
        if (state.openFrontEdge != null) {
          state.CloseAtCurrentPoint(state.openFrontEdge, state.openFrontOutput, this);
          state.lastFrontEdge = null;
          state.lastFrontOutput = null;
          state.openFrontEdge = null;
          state.joinEdge = null;
          return;
        }
        if (state.firstBackEdge == null) {
          state.firstBackEdge = this;
          state.firstBackOutput = Output;
        }
      }

      public void PassSideToNext() {
        nextInBound.side = side;
      }

      /// <summary>
      /// Runs at a local maximum or at the top end of a line. After the top point is added, the
      /// edge that continues the path from this vertex is checked: next when ascending, previous
      /// when descending. If it carries a different chain, that chain is joined onto this one and,
      /// when both chains are listed, dropped from polylineChains. Both edges then lose their
      /// output, which also ends a closed loop whose two ends meet in one chain.
      /// </summary>
      public void EndLine(ClipperState state) {
        if (Output == null) return;
        AddPoint(top);
        Edge other = isAscending ? next : previous;
        if (other == null || other.Output == null) return;
        if (Output.chain != other.Output.chain) {
          PolylineChain otherChain = (PolylineChain)other.Output.chain;
          if (otherChain.listNode != null) {
            PolylineChain chain = (PolylineChain)Output.chain;
            if (chain.listNode != null) {
              state.polylineChains.Remove(otherChain.listNode);
              otherChain.listNode = null;
            }
          }
          state.JoinLineChains(this, other);
        }
        Output = null;
        other.Output = null;
      }

      public bool IsZeroLength {
        get {
          if (bottom.X != top.X) {
            return false;
          }
          return bottom.Y == top.Y;
        }
      }
    }

    /// <summary>
    /// Start point of one or two bounds. It is also a scan event, so it is processed within its
    /// column.
    /// </summary>
    internal abstract class LocalMinimum : ScanEvent, IComparable<LocalMinimum> {
      public Point2DT<T> point;
      public Edge leftEdge;
      public Edge rightEdge;
      public LocalMinimum next;
      public PathKind pathKind;

      public LocalMinimum(PathKind pathKind, Point2DT<T> point) {
        this.pathKind = pathKind;
        this.point = point;
      }

      public LocalMinimum(PathKind pathKind, Point2DT<T> point, Edge leftEdge, Edge rightEdge) {
        this.pathKind = pathKind;
        this.point = point;
        this.leftEdge = leftEdge;
        this.rightEdge = rightEdge;
      }

      public override double X {
        get {
          return point.X;
        }
      }

      /// <summary>
      /// The highest priority value, so at an X shared with the EdgeEvent the edges passing there
      /// are processed first.
      /// </summary>
      public override int Priority {
        get {
          return 2;
        }
      }

      /// <summary>
      /// Orders by Y, then X, then minima with edges before bare points; Process relies on this to
      /// link the chain from the bottom up.
      /// </summary>
      public int CompareTo(LocalMinimum other) {
        if (point.Y < other.point.Y) return -1;
        if (point.Y > other.point.Y) return 1;
        if (point.X < other.point.X) return -1;
        if (point.X > other.point.X) return 1;
        if (leftEdge != null && other.leftEdge == null) return -1;
        if (leftEdge == null && other.leftEdge != null) return 1;
        return 0;
      }

      /// <summary>
      /// Queues the following minimum: in this scanline's event queue when it shares this Y, or
      /// else as a pending scanline. It then becomes the state's nextLocalMinimum.
      /// </summary>
      protected void ScheduleNext(ClipperState clipperState) {
        LocalMinimum nextMinimum = next;
        if (nextMinimum == null) return;
        if (nextMinimum.point.Y == point.Y) {
          clipperState.events.InsertUnique(nextMinimum);
        } else {
          clipperState.scanLines.InsertIfAbsent(nextMinimum.point.Y);
        }
        clipperState.nextLocalMinimum = nextMinimum;
      }

      public override string ToString() {
        return string.Format("candidate: {0}; left {1}; right {2}", point, leftEdge, rightEdge);
      }
    }

    internal class AreaLocalMinimum : LocalMinimum {
      public AreaLocalMinimum(PathKind pathKind, Point2DT<T> point, Edge leftEdge, Edge rightEdge)
        : base(pathKind, point, leftEdge, rightEdge) {
      }

      public override void Process(ClipperState clipperState) {
        clipperState.ProcessAreaMinimum(this);
        ScheduleNext(clipperState);
      }
    }

    internal class LineLocalMinimum : LocalMinimum {
      public LineLocalMinimum(PathKind pathKind, Point2DT<T> point)
        : base(pathKind, point) {
      }

      public LineLocalMinimum(PathKind pathKind, Point2DT<T> point, Edge leftEdge, Edge rightEdge)
        : base(pathKind, point, leftEdge, rightEdge) {
      }

      public override void Process(ClipperState clipperState) {
        clipperState.ProcessLineMinimum(this);
        ScheduleNext(clipperState);
      }
    }

    /// <summary>
    /// Tells area edges of clip polygons from line edges of subject polylines; IsClosed is true
    /// only for lines of closed polylines.
    /// </summary>
    internal abstract class PathKind {
      public abstract bool IsArea { get; }
      public abstract bool IsLine { get; }
      public abstract bool IsClosed { get; }
    }

    internal class AreaPathKind : PathKind {
      public override bool IsArea {
        get {
          return true;
        }
      }
      public override bool IsLine {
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

    internal class LinePathKind : PathKind {
      private bool closed;

      public LinePathKind(bool closed) {
        this.closed = closed;
      }

      public override bool IsArea {
        get {
          return false;
        }
      }
      public override bool IsLine {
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
    /// Singly linked list of output points, with the edges attached at its front (firstEdge) and
    /// back (lastEdge). Front sides prepend and back sides append.
    /// </summary>
    internal class OutputChain {
      public int index;
      public Edge firstEdge;
      public Edge lastEdge;
      public Node head;
      public Node tail;
      public int count;

      /// <summary>
      /// In an empty chain the new node becomes both head and tail.
      /// </summary>
      public Node AddFirst(Point2DT<T> point) {
        Node node = new Node(point);
        if (head != null) {
          node.next = head;
        } else {
          tail = node;
        }
        head = node;
        count++;
        return node;
      }

      public Node AddLast(Point2DT<T> point) {
        Node node = new Node(point);
        if (tail != null) {
          tail.next = node;
        } else {
          head = node;
        }
        tail = node;
        count++;
        return node;
      }

      /// <summary>
      /// Throws when the edge is attached to neither end.
      /// </summary>
      public Edge GetOtherEdge(Edge edge) {
        if (firstEdge == edge) {
          return lastEdge;
        }
        if (lastEdge == edge) {
          return firstEdge;
        }
        throw new Exception();
      }

      public void CopyPositionsTo(IList<Point2D> points) {
        for (Node node = head; node != null; node = node.next) {
          points.Add(node.point.Position);
        }
      }

      public void CopyPointsTo(IList<Point2DT<T>> points) {
        for (Node node = head; node != null; node = node.next) {
          points.Add(node.point);
        }
      }

      public override string ToString() {
        return string.Format("chain {0}, {1} points", index, count);
      }

      internal class Node {
        public Node next;
        public Point2DT<T> point;

        public Node(Point2DT<T> point) {
          this.point = point;
        }
      }
    }

    internal class RegionChain : OutputChain {
      public IList<Point2DT<T>> ToPointList() {
        IList<Point2DT<T>> points = new List<Point2DT<T>>(count);
        CopyPointsTo(points);
        return points;
      }
    }

    /// <summary>
    /// closed is cleared whenever the chain is cut or joined with an open piece; listNode locates
    /// the chain in polylineChains.
    /// </summary>
    internal class PolylineChain : OutputChain {
      public bool closed;
      public LinkedListNode<PolylineChain> listNode;

      public PolylineChain(bool closed) {
        this.closed = closed;
      }

      public Polyline2D ToPolyline2D() {
        Polyline2D polyline = new Polyline2D(count, closed);
        CopyPositionsTo(polyline);
        return polyline;
      }

      public Polyline2DT<T> ToPolyline2DT() {
        Polyline2DT<T> polyline = new Polyline2DT<T>(count, closed);
        CopyPointsTo(polyline);
        return polyline;
      }
    }

    /// <summary>
    /// A view on one end of a chain: FrontSide works on the head and firstEdge, BackSide on the
    /// tail and lastEdge. Opposite returns a new view on the other end.
    /// </summary>
    internal abstract class OutputSide {
      public OutputChain chain;
      public abstract void AddPoint(Point2DT<T> point);
      public abstract void AddPointIfNew(Point2DT<T> point);
      public abstract bool EndsWith(Point2DT<T> point);
      public abstract void AttachEdge(Edge edge);
      public abstract OutputSide Opposite();
      public abstract bool IsFront { get; }
      public abstract bool IsBack { get; }
      public abstract Edge Edge { get; }

      public override string ToString() {
        return string.Format("{0} of {1}", IsFront ? "front" : "back", chain);
      }
    }

    internal class FrontSide : OutputSide {
      public FrontSide(OutputChain chain) {
        this.chain = chain;
      }

      public override void AddPoint(Point2DT<T> point) {
        chain.AddFirst(point);
      }

      public override void AddPointIfNew(Point2DT<T> point) {
        // Skips the point when the head already compares equal to it.
        if (chain.head != null && chain.head.point == point) return;
        chain.AddFirst(point);
      }

      public override bool EndsWith(Point2DT<T> point) {
        if (chain.head == null) {
          return false;
        }
        return chain.head.point == point;
      }

      public override void AttachEdge(Edge edge) {
        chain.firstEdge = edge;
      }

      public override OutputSide Opposite() {
        return new BackSide(chain);
      }

      public override bool IsFront {
        get {
          return true;
        }
      }

      public override bool IsBack {
        get {
          return false;
        }
      }

      public override Edge Edge {
        get {
          return chain.firstEdge;
        }
      }
    }

    internal class BackSide : OutputSide {
      public BackSide(OutputChain chain) {
        this.chain = chain;
      }

      public override void AddPoint(Point2DT<T> point) {
        chain.AddLast(point);
      }

      public override void AddPointIfNew(Point2DT<T> point) {
        if (chain.tail != null && chain.tail.point == point) return;
        chain.AddLast(point);
      }

      public override bool EndsWith(Point2DT<T> point) {
        if (chain.tail == null) {
          return false;
        }
        return chain.tail.point == point;
      }

      public override void AttachEdge(Edge edge) {
        chain.lastEdge = edge;
      }

      public override OutputSide Opposite() {
        return new FrontSide(chain);
      }

      public override bool IsFront {
        get {
          return false;
        }
      }

      public override bool IsBack {
        get {
          return true;
        }
      }

      public override Edge Edge {
        get {
          return chain.lastEdge;
        }
      }
    }

    /// <summary>
    /// A crossing found between two scanlines. edge1 came from index1 in the old active list and
    /// lay right of edge2 before the crossing; index2 is edge2's position in the list being built.
    /// </summary>
    internal class Intersection {
      public Point2DT<T> point;
      public Edge edge1;
      public Edge edge2;
      public int index1;
      public int index2;

      public Intersection(Edge edge1, Edge edge2, int index1, int index2, Point2DT<T> point) {
        this.edge1 = edge1;
        this.index2 = index2;
        this.edge2 = edge2;
        this.index1 = index1;
        this.point = point;
      }

      public QUAVIRA.Math.Geometry.GarlaviaClipping.IntersectionType GetIntersectionType(IGarlaviaClipOperation clipOperation) {
        return clipOperation.GetIntersectionType(edge1.side, edge1.isClip, edge2.side, edge2.isClip);
      }

      public override string ToString() {
        return string.Format("intersection: {0}; edge {1}; edge {2}", point, edge1, edge2);
      }

      internal class IntersectionComparer : IComparer<Intersection> {
        private double comparisonDelta;

        public IntersectionComparer(double comparisonDelta) {
          this.comparisonDelta = comparisonDelta;
        }

        /// <summary>
        /// Compares Y first, with Ys within comparisonDelta counted as equal. Crossings on the same
        /// non-horizontal edge then follow that edge from bottom to top: by rising X when its top
        /// lies right of its bottom, by falling X otherwise. Remaining ties go by index1 ascending,
        /// then index2 descending.
        /// </summary>
        public int Compare(Intersection a, Intersection b) {
          if (a.point.Y < b.point.Y - comparisonDelta) return -1;
          if (a.point.Y > b.point.Y + comparisonDelta) return 1;
          Edge shared = null;
          if (a.edge1 == b.edge1) {
            shared = a.edge1;
          } else if (a.edge1 == b.edge2) {
            shared = a.edge1;
          } else if (a.edge2 == b.edge1) {
            shared = a.edge2;
          } else if (a.edge2 == b.edge2) {
            shared = a.edge2;
          }
          if (shared != null && !shared.IsHorizontal) {
            if (shared.top.X > shared.bottom.X) {
              if (a.point.X < b.point.X) return -1;
              if (a.point.X > b.point.X) return 1;
            } else {
              if (a.point.X < b.point.X) return 1;
              if (a.point.X > b.point.X) return -1;
            }
          }
          if (a.index1 < b.index1) return -1;
          if (a.index1 > b.index1) return 1;
          if (a.index2 > b.index2) return -1;
          if (a.index2 < b.index2) return 1;
          return 0;
        }
      }
    }

    internal abstract class ScanEvent : IComparable<ScanEvent> {
      public abstract void Process(ClipperState clipperState);
      public abstract double X { get; }
      public abstract int Priority { get; }

      public int CompareTo(ScanEvent other) {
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
    /// The single event that walks activeEdges: after handling one edge, it takes the next edge and
    /// re-inserts itself at that edge's X.
    /// </summary>
    private class EdgeEvent : ScanEvent {
      public Edge edge;
      public int index;

      public override double X {
        get {
          return edge.currentX;
        }
      }

      public override int Priority {
        get {
          return 1;
        }
      }

      public override void Process(ClipperState clipperState) {
        edge.ProcessTop(clipperState, index);
        clipperState.currentEdgeIndex = index;
        index++;
        if (index < clipperState.activeEdges.Count) {
          edge = clipperState.activeEdges[index];
          clipperState.events.InsertUnique(this);
        }
      }

      internal void Set(Edge edge, int index) {
        this.edge = edge;
        this.index = index;
      }

      public override string ToString() {
        if (edge != null) {
          return edge.ToString();
        }
        return "no edge";
      }
    }

    /// <summary>
    /// Does nothing when processed; it only makes the sweep stop at an X so that a new column
    /// starts there and ProcessHorizontals runs.
    /// </summary>
    private class PositionEvent : ScanEvent {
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

      public override void Process(ClipperState clipperState) {
      }
    }

    /// <summary>
    /// A contributing area edge, or a dangling back output, waiting in a column for a partner.
    /// </summary>
    internal abstract class PendingJoin {
      public abstract bool Join(ClipperState clipperState, Edge edge, bool inside);

      internal class OutputJoin : PendingJoin {
        private Edge edge;
        private OutputSide output;

        public void Set(Edge edge, OutputSide output) {
          this.edge = edge;
          this.output = output;
        }

        /// <summary>
        /// Hands the waiting back output to edge and detaches whichever edge held it. Returns true,
        /// meaning a point must be added, when edge is not the edge that registered that output.
        /// </summary>
        public override bool Join(ClipperState clipperState, Edge edge, bool inside) {
          Edge attached = output.Edge;
          if (attached != null) {
            attached.Output = null;
          }
          edge.Output = output;
          return this.edge != edge;
        }
      }

      internal class EdgeJoin : PendingJoin {
        public Edge edge;

        /// <summary>
        /// Two contributing edges with no output between them start a new region chain.
        /// </summary>
        public override bool Join(ClipperState clipperState, Edge edge, bool inside) {
          RegionChain chain = clipperState.NewRegionChain();
          clipperState.AssignOutputSides(chain, this.edge, edge, inside);
          return true;
        }
      }
    }

    #endregion
  }
}
