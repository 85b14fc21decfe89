/*
 * Converts clip polygons and subject polylines into monotone edges and bound starts, links the
 * sorted starts into a chain and runs a clipper over them, returning the output polylines that
 * have points. The instance form converts its clip region once and reuses one clipper, adding the
 * subject edges on every call. The same file holds the sorted scanbeam and event lists, bound
 * starts, edge owners, partial paths with their ends, intersections, sweep events and the
 * connectors FinishGroup uses.
 */
using System;
using System.Collections.Generic;

using QUAVIRA.Math.Geometry.GarlaviaClipping;

namespace QUAVIRA.Math.Geometry
{
	/// <summary>
	/// This class handles polygon clipping of generic 3D polylines.
	/// </summary>
	public partial class GarlaviaClipper3DT<T> where T : IInterpolatable<T>
	{
		static GarlaviaClipper3DT() {
			// A licence check runs once, before the type is first used.
			CryptoUtilities.LicenseChecker.EnsureLicensed( CryptoUtilities.LicensedFeature.WwStandardNetCore );
		}

		/// <summary>
		/// Constructor taking area of clip polygon region and specified fill rule.
		/// </summary>
		public GarlaviaClipper3DT( IEnumerable<IList<Point3DT<T>>> clip, PolygonFillMode polygonFillMode ) :
			this( clip, false, polygonFillMode )
		{
		}

		/// <summary>
		/// Constructor taking area of clip polygon region, whether to reverse the
		/// interpretation of the clip region and specified fill rule.
		/// </summary>
		public GarlaviaClipper3DT( IEnumerable<IList<Point3DT<T>>> clip, bool reverseClipRegion, PolygonFillMode polygonFillMode )
		{
			// Clip points are reduced to 2D positions, so their z and tag are not used.
			foreach ( IList<Point3DT<T>> clipPolygon in clip )
				AddPolygon2DAsEdges( new Polygon2D( System.Linq.Enumerable.Select( clipPolygon, p => (Point2D)p.Position ) ), true, clipBoundStarts );
			clipBoundStarts.Sort();
			IGarlaviaClipOperation clipOperation = GarlaviaClipOperation.Intersection;
			clipper = new CapableClipper( clipOperation, polygonFillMode, reverseClipRegion );
		}

		/// <summary>
		/// Clips a polyline with the clip region specified at construction.
		/// </summary>
		/// <param name="subject">Polyline to be clipped.</param>
		/// <param name="clipped">Whether the subject was clipped, i.e., flow looks different.</param>
		/// <returns>The clipped polylines resulting from the intersection operation.</returns>
		public IList<Polyline3DT<T>> Clip( IList<Polyline3DT<T>> subject, out bool clipped ) {
			clipper.SetClipOperation( GarlaviaClipOperation.Intersection );
			// Clip starts are copied into a working list per call, with the subject added; the
			// list is cleared afterwards so the cached clip starts stay unchanged.
			workBoundStarts.AddRange( clipBoundStarts );
			foreach ( Polyline3DT<T> subjectPolyline in subject )
				AddPolylineAsEdges( subjectPolyline, workBoundStarts );
			IList<Polyline3DT<T>> result = Clip( clipper, workBoundStarts );
			workBoundStarts.Clear();
			clipped = clipper.isClipped;
			return result;
		}

		/// <summary>
		/// Clips polylines with the given clip region.
		/// </summary>
		/// <param name="clip">Area of the clip region.</param>
		/// <param name="subject">Polylines to be clipped.</param>
		/// <param name="fillMode">Indicates how self-intersecting polygons should be filled.</param>
		/// <returns>
		/// The resulting polylines.
		/// </returns>
		public static IList<Polyline3DT<T>> Clip( IList<Polygon2D> clip, IList<Polyline3DT<T>> subject, PolygonFillMode fillMode ) {
			return Clip( clip, false, subject, fillMode );
		}

		/// <summary>
		/// Clips polylines with the given clip region.
		/// </summary>
		/// <param name="clip">Area of the clip region.</param>
		/// <param name="reverseClipRegion">Whether to reverse the interpretation of the clip region.</param>
		/// <param name="subject">Polylines to be clipped.</param>
		/// <param name="fillMode">Indicates how self-intersecting polygons should be filled.</param>
		/// <returns>
		/// The resulting polylines.
		/// </returns>
		public static IList<Polyline3DT<T>> Clip( IList<Polygon2D> clip, bool reverseClipRegion, IList<Polyline3DT<T>> subject, PolygonFillMode fillMode ) {
			List<BoundStart> boundStarts = new List<BoundStart>();
			foreach ( Polygon2D clipPolygon in clip )
				AddPolygon2DAsEdges( clipPolygon, true, boundStarts );
			foreach ( Polyline3DT<T> polyline in subject )
				AddPolylineAsEdges( polyline, boundStarts );
			// Each static call builds a new clipper, so no state is shared between calls.
			BaseClipper clipper = new CapableClipper( GarlaviaClipOperation.Intersection, fillMode, reverseClipRegion );
			return Clip( clipper, boundStarts );
		}

		internal static void AddPolygon2DAsEdges( Polygon2D polygon, bool isClipRegion, List<BoundStart> boundStarts ) {
			if ( polygon.Count == 0 )
				return;
			EdgeOwner owner = new PolygonOwner();
			Point3DT<T> previousPoint = new Point3DT<T>( Point3D.NaN, default( T ) );
			Point3DT<T> point = new Point3DT<T>( (Point3D) polygon[ 0 ], default( T ) );
			int orientation = 0;
			int p;
			// Scans back from the last vertex for the first one not equal to vertex 0, which fixes
			// the closing edge's direction: upwards or, when level, rightwards counts as positive.
			for ( p = polygon.Count - 1; p >= 0; p-- ) {
				previousPoint = new Point3DT<T>( (Point3D) polygon[ p ], default( T ) );
				orientation = System.Math.Sign( point.Y - previousPoint.Y );
				if ( orientation == 0 )
					orientation = System.Math.Sign( point.X - previousPoint.X );
				if ( orientation != 0 )
					break;
			}
			int originalOrientation = orientation;

			MonotoneEdge edge = orientation > 0
				? new MonotoneEdge( owner, isClipRegion, previousPoint, point, true )
				: new MonotoneEdge( owner, isClipRegion, point, previousPoint, false );
			MonotoneEdge firstEdge = edge;
			previousPoint = point;
			int lastIndex = p;
			MonotoneEdge nextEdge;
			// Zero-length steps are skipped. A step in the same direction continues the bound,
			// with NextInBound always pointing upwards; a turn from down to up starts a local
			// minimum; a turn from up to down ends both bounds.
			for ( p = 1; p <= lastIndex; p++ ) {
				point = new Point3DT<T>( (Point3D) polygon[ p ], default( T ) );
				int newOrientation = System.Math.Sign( point.Y - previousPoint.Y );
				if ( newOrientation == 0 )
					newOrientation = System.Math.Sign( point.X - previousPoint.X );
				if ( newOrientation == 0 )
					continue;
				if ( newOrientation == orientation ) {
					if ( newOrientation > 0 ) {
						nextEdge = new MonotoneEdge( owner, isClipRegion, previousPoint, point, true );
						edge.NextInBound = nextEdge;
					}
					else {
						nextEdge = new MonotoneEdge( owner, isClipRegion, point, previousPoint, false );
						nextEdge.NextInBound = edge;
					}
				}
				else if ( newOrientation > 0 && orientation < 0 ) {
					nextEdge = new MonotoneEdge( owner, isClipRegion, previousPoint, point, true );
					boundStarts.Add( new LocalMinimum( owner, previousPoint, edge, nextEdge ) );
				}
				else {
					// Local maximum: the bounds end here.
					nextEdge = new MonotoneEdge( owner, isClipRegion, point, previousPoint, false );
				}
				nextEdge.PreviousInPolygon = edge;
				edge.NextInPolygon = nextEdge;
				orientation = newOrientation;
				previousPoint = point;
				edge = nextEdge;
			}
			// The closing edge is linked with the rules used for every other vertex, so a minimum
			// at the vertex where the walk ended is also registered.
			nextEdge = firstEdge;
			if ( originalOrientation == orientation ) {
				if ( originalOrientation > 0 )
					edge.NextInBound = nextEdge;
				else
					nextEdge.NextInBound = edge;
			}
			else if ( originalOrientation > 0 && orientation < 0 ) {
				boundStarts.Add( new LocalMinimum( owner, previousPoint, edge, nextEdge ) );
			}
			nextEdge.PreviousInPolygon = edge;
			edge.NextInPolygon = nextEdge;
		}

		/// <summary>
		/// Splits a subject polyline into monotone edges as for a polygon, but zero-length edges
		/// are kept (the sweep passes over them) so every vertex reaches the output; such an edge
		/// runs in the direction of the edge before it (or after it, at the start). A vertex where
		/// the path turns from going down to going up starts two bounds, an open end that starts a
		/// rising edge one, and a single point none.
		/// </summary>
		internal static void AddPolylineAsEdges( Polyline3DT<T> polyline, List<BoundStart> boundStarts ) {
			int count = polyline.Count;
			if ( count == 0 )
				return;
			EdgeOwner owner = new PolylineOwner( polyline.Closed );
			if ( count == 1 ) {
				boundStarts.Add( new PolylineStart( owner, polyline[ 0 ] ) );
				return;
			}
			bool closed = polyline.Closed;
			int edgeCount = closed ? count : count - 1;
			int[] orientations = new int[ edgeCount ];
			int lastOrientation = 0;
			// Direction per edge: sign of dy, or of dx when level, 0 for zero length.
			for ( int i = 0; i < edgeCount; i++ ) {
				Point3DT<T> from = polyline[ i ];
				Point3DT<T> to = polyline[ ( i + 1 ) % count ];
				int orientation = System.Math.Sign( to.Y - from.Y );
				if ( orientation == 0 )
					orientation = System.Math.Sign( to.X - from.X );
				orientations[ i ] = orientation;
				if ( orientation != 0 )
					lastOrientation = orientation;
			}
			// Zero-length edges follow the edge before them; leading ones follow the first real
			// direction (the last one for a closed polyline, whose edge comes before them).
			int carried = closed ? lastOrientation : 0;
			for ( int i = 0; i < edgeCount && carried == 0; i++ )
				carried = orientations[ i ];
			if ( carried == 0 )
				carried = 1;
			for ( int i = 0; i < edgeCount; i++ ) {
				if ( orientations[ i ] == 0 )
					orientations[ i ] = carried;
				else
					carried = orientations[ i ];
			}
			MonotoneEdge[] edges = new MonotoneEdge[ edgeCount ];
			for ( int i = 0; i < edgeCount; i++ ) {
				Point3DT<T> from = polyline[ i ];
				Point3DT<T> to = polyline[ ( i + 1 ) % count ];
				edges[ i ] = orientations[ i ] > 0
					? new MonotoneEdge( owner, false, from, to, true )
					: new MonotoneEdge( owner, false, to, from, false );
				if ( i > 0 )
					LinkPolylineEdges( owner, edges[ i - 1 ], orientations[ i - 1 ], edges[ i ], orientations[ i ], polyline[ i ], boundStarts );
			}
			if ( closed ) {
				LinkPolylineEdges( owner, edges[ edgeCount - 1 ], orientations[ edgeCount - 1 ], edges[ 0 ], orientations[ 0 ], polyline[ 0 ], boundStarts );
			}
			else {
				// An open end starts a bound when its edge leads upwards from it: the first edge
				// ascending or the last descending.
				if ( orientations[ 0 ] > 0 )
					boundStarts.Add( new PolylineStart( owner, polyline[ 0 ], edges[ 0 ], null ) );
				if ( orientations[ edgeCount - 1 ] < 0 )
					boundStarts.Add( new PolylineStart( owner, polyline[ count - 1 ], edges[ edgeCount - 1 ], null ) );
			}
		}

		/// <summary>
		/// Links two consecutive polyline edges meeting at vertex with the rules of the polygon
		/// case: the same direction continues the bound, a turn from down to up starts two bounds.
		/// </summary>
		private static void LinkPolylineEdges( EdgeOwner owner, MonotoneEdge edge, int orientation,
			MonotoneEdge nextEdge, int nextOrientation, Point3DT<T> vertex, List<BoundStart> boundStarts ) {
			// Same direction continues the bound, NextInBound pointing upwards; a turn from down
			// to up starts two bounds at the vertex.
			if ( orientation == nextOrientation ) {
				if ( orientation > 0 )
					edge.NextInBound = nextEdge;
				else
					nextEdge.NextInBound = edge;
			}
			else if ( orientation < 0 && nextOrientation > 0 ) {
				boundStarts.Add( new PolylineStart( owner, vertex, edge, nextEdge ) );
			}
			nextEdge.PreviousInPolygon = edge;
			edge.NextInPolygon = nextEdge;
		}

		private static IList<Polyline3DT<T>> Clip( BaseClipper clipper, List<BoundStart> boundStarts ) {
			Run( clipper, boundStarts );
			if ( clipper.outputPolylines.Count == 0 )
				return emptyResult;
			List<Polyline3DT<T>> result = new List<Polyline3DT<T>>( clipper.outputPolylines.Count );
			foreach ( PartialPolyline polyline in clipper.outputPolylines ) {
				// Paths that received no point are dropped; the shared empty array is returned
				// when nothing is left.
				if ( polyline.First == null )
					continue;
				result.Add( polyline.ToPolyline3DT() );
			}
			// Cleared so that the reused clipper starts the next call empty.
			clipper.outputPolylines.Clear();
			if ( result.Count == 0 )
				return emptyResult;
			return result;
		}

		private static void Run( BaseClipper clipper, List<BoundStart> boundStarts ) {
			if ( boundStarts.Count <= 0 )
				return;
			// Sorted by y, then x, then edges first; the starts are chained through Next, and only
			// the lowest y is pushed, since QueueNext adds the rest as they come.
			boundStarts.Sort();
			BoundStart first = boundStarts[ boundStarts.Count - 1 ];
			first.Next = null;
			for ( int i = boundStarts.Count - 2; i >= 0; i-- ) {
				BoundStart boundStart = boundStarts[ i ];
				boundStart.Next = first;
				first = boundStart;
			}
			clipper.nextBoundStart = first;
			clipper.scanbeams.Push( first.Point.Y );
			clipper.Execute();
		}

		#region Values specified as constructor arguments

		private readonly CapableClipper clipper;

		#endregion

		private static readonly Polyline3DT<T>[] emptyResult = new Polyline3DT<T>[0];
		private readonly List<BoundStart> clipBoundStarts = new List<BoundStart>();
		private readonly List<BoundStart> workBoundStarts = new List<BoundStart>();

		internal class StackList<TItem> : List<TItem> {
			public void Push( TItem item ) {
				base.Add( item );
			}

			public StackList() {
			}
		}

		/// <summary>Scanbeam y-coordinates, sorted descending, so that the lowest is popped first.</summary>
		internal class ScanbeamList : StackList<double> {
			/// <summary>
			/// Duplicate y raises an exception here; TryInsert silently ignores it instead.
			/// </summary>
			public void InsertNew( double value ) {
				int index = FindInsertIndex( value );
				if ( index >= 0 ) {
					Insert( index, value );
					return;
				}
				throw new Exception( "Duplicate scanbeam." );
			}

			public void TryInsert( double value ) {
				int index = FindInsertIndex( value );
				if ( index >= 0 )
					Insert( index, value );
			}

			/// <summary>
			/// Binary search in a descending list: [9, 5, 2] with 4 returns 2, giving [9, 5, 4, 2];
			/// an equal value returns -1.
			/// </summary>
			private int FindInsertIndex( double value ) {
				int low = 0;
				int high = Count - 1;
				while ( low <= high ) {
					int middle = low + ( ( high - low ) >> 1 );
					double item = base[ middle ];
					if ( value > item )
						high = middle - 1;
					else if ( value < item )
						low = middle + 1;
					else
						return -1;
				}
				return low;
			}

			/// <summary>
			/// Takes the last, smallest value; null when empty.
			/// </summary>
			public double? Pop() {
				int index = Count;
				if ( index == 0 )
					return null;
				index--;
				double value = base[ index ];
				RemoveAt( index );
				return value;
			}

			public ScanbeamList() {
			}
		}

		/// <summary>Sweep events, sorted descending on x and priority, so that the leftmost is popped first.</summary>
		internal class EventQueue : StackList<SweepEvent> {
			public void InsertNew( SweepEvent sweepEvent ) {
				int index = FindInsertIndex( sweepEvent );
				if ( index >= 0 ) {
					base.Insert( index, sweepEvent );
					return;
				}
				throw new Exception( "Duplicate sweep event." );
			}

			public void TryInsert( SweepEvent sweepEvent ) {
				int index = FindInsertIndex( sweepEvent );
				if ( index >= 0 )
					base.Insert( index, sweepEvent );
			}

			/// <summary>
			/// Descending by x, then priority, so Pop returns the leftmost and, at equal x, the
			/// lowest priority; equal x and priority returns -1.
			/// </summary>
			private int FindInsertIndex( SweepEvent sweepEvent ) {
				int low = 0;
				int high = Count - 1;
				double x = sweepEvent.X;
				int priority = sweepEvent.Priority;
				while ( low <= high ) {
					int middle = low + ( ( high - low ) >> 1 );
					SweepEvent item = base[ middle ];
					double itemX = item.X;
					if ( x > itemX ) {
						high = middle - 1;
					}
					else if ( x < itemX ) {
						low = middle + 1;
					}
					else {
						int itemPriority = item.Priority;
						if ( priority > itemPriority )
							high = middle - 1;
						else if ( priority < itemPriority )
							low = middle + 1;
						else
							return -1;
					}
				}
				return low;
			}

			public SweepEvent Pop() {
				int index = Count;
				if ( index == 0 )
					return null;
				index--;
				SweepEvent sweepEvent = base[ index ];
				RemoveAt( index );
				return sweepEvent;
			}

			public EventQueue() {
			}
		}

		/// <summary>Start of one or two bounds at a vertex.</summary>
		internal abstract class BoundStart : SweepEvent, IComparable<BoundStart> {
			public Point3DT<T> Point;
			public MonotoneEdge FirstEdge;
			public MonotoneEdge SecondEdge;
			public BoundStart Next;
			public EdgeOwner Owner;

			public BoundStart( EdgeOwner owner, Point3DT<T> point ) {
				Owner = owner;
				Point = point;
			}

			public BoundStart( EdgeOwner owner, Point3DT<T> point, MonotoneEdge firstEdge, MonotoneEdge secondEdge ) {
				Owner = owner;
				Point = point;
				FirstEdge = firstEdge;
				SecondEdge = secondEdge;
			}

			public override double X {
				get {
					return Point.X;
				}
			}

			public override int Priority {
				get {
					return 2;
				}
			}

			/// <summary>
			/// Lower y, then lower x first; starts with edges come before single-point starts at
			/// the same vertex.
			/// </summary>
			public int CompareTo( BoundStart other ) {
				if ( Point.Y < other.Point.Y )
					return -1;
				if ( Point.Y > other.Point.Y )
					return 1;
				if ( Point.X < other.Point.X )
					return -1;
				if ( Point.X > other.Point.X )
					return 1;
				if ( FirstEdge != null && other.FirstEdge == null )
					return -1;
				if ( FirstEdge == null && other.FirstEdge != null )
					return 1;
				return 0;
			}

			/// <summary>Makes the next bound start pending, either as event in the current scanbeam or as a new scanbeam.</summary>
			protected void QueueNext( BaseClipper clipper ) {
				BoundStart next = Next;
				if ( next == null )
					return;
				// A next start on the same row joins the current events; otherwise its y becomes a
				// scanbeam, and nextBoundStart lets ProcessScanbeam pick it up there.
				if ( next.Point.Y == Point.Y )
					clipper.events.InsertNew( next );
				else
					clipper.scanbeams.TryInsert( next.Point.Y );
				clipper.nextBoundStart = next;
			}

			public override string ToString() {
				return string.Format( "{0} {1} {2}", Point, FirstEdge, SecondEdge );
			}
		}

		internal class LocalMinimum : BoundStart {
			public LocalMinimum( EdgeOwner owner, Point3DT<T> point, MonotoneEdge firstEdge, MonotoneEdge secondEdge ) :
				base( owner, point, firstEdge, secondEdge ) {
			}

			public override void Process( BaseClipper clipper ) {
				clipper.AddLocalMinimum( this );
				QueueNext( clipper );
			}
		}

		internal class PolylineStart : BoundStart {
			public PolylineStart( EdgeOwner owner, Point3DT<T> point ) :
				base( owner, point ) {
			}

			public PolylineStart( EdgeOwner owner, Point3DT<T> point, MonotoneEdge firstEdge, MonotoneEdge secondEdge ) :
				base( owner, point, firstEdge, secondEdge ) {
			}

			public override void Process( BaseClipper clipper ) {
				clipper.AddPolylineStart( this );
				QueueNext( clipper );
			}
		}

		/// <summary>Describes the input figure that edges belong to.</summary>
		internal abstract class EdgeOwner {
			public abstract bool IsPolygon {
				get;
			}

			public abstract bool IsPolyline {
				get;
			}

			/// <summary>
			/// Polygon owners report false; only polylines carry a closed flag.
			/// </summary>
			public abstract bool IsClosed {
				get;
			}

			protected EdgeOwner() {
			}
		}

		internal class PolygonOwner : EdgeOwner {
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

			public PolygonOwner() {
			}
		}

		internal class PolylineOwner : EdgeOwner {
			private bool isClosed;

			public PolylineOwner( bool isClosed ) {
				this.isClosed = isClosed;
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
					return isClosed;
				}
			}
		}

		/// <summary>Singly linked list of output points.</summary>
		internal class PartialPath {
			public int Id;
			/// <summary>
			/// Edges now writing to each end, set through MonotoneEdge.Output; GetOtherEdge finds
			/// the partner.
			/// </summary>
			public MonotoneEdge FrontEdge;
			public MonotoneEdge BackEdge;
			public Node First;
			public Node Last;
			public int Count;

			public Node AddFirst( Point3DT<T> point ) {
				Node node = new Node( point );
				if ( First != null )
					node.Next = First;
				else
					Last = node;
				First = node;
				Count++;
				return node;
			}

			public Node AddLast( Point3DT<T> point ) {
				Node node = new Node( point );
				if ( Last != null )
					Last.Next = node;
				else
					First = node;
				Last = node;
				Count++;
				return node;
			}

			public MonotoneEdge GetOtherEdge( MonotoneEdge edge ) {
				if ( FrontEdge == edge )
					return BackEdge;
				if ( BackEdge == edge )
					return FrontEdge;
				// The edge must hold one of the two ends.
				throw new Exception();
			}

			public void CopyPositionsTo( IList<Point3D> points ) {
				for ( Node node = First; node != null; node = node.Next )
					points.Add( node.Point.Position );
			}

			public void CopyPointsTo( IList<Point3DT<T>> points ) {
				for ( Node node = First; node != null; node = node.Next )
					points.Add( node.Point );
			}

			public override string ToString() {
				return string.Format( "{0}: {1}", Id, Count );
			}

			public PartialPath() {
			}

			internal class Node {
				public Node Next;
				public Point3DT<T> Point;

				public Node( Point3DT<T> point ) {
					Point = point;
				}
			}
		}

		internal class PartialPolygon : PartialPath {
			public IList<Point3DT<T>> GetPoints() {
				IList<Point3DT<T>> points = new List<Point3DT<T>>( Count );
				CopyPointsTo( points );
				return points;
			}

			public PartialPolygon() {
			}
		}

		internal class PartialPolyline : PartialPath {
			public bool IsClosed;
			/// <summary>
			/// Node in the clipper's outputPolylines, kept so that a merged path can be removed in
			/// constant time.
			/// </summary>
			public LinkedListNode<PartialPolyline> ListNode;

			public PartialPolyline( bool isClosed ) {
				IsClosed = isClosed;
			}

			public Polyline3D ToPolyline3D() {
				Polyline3D polyline = new Polyline3D( Count, IsClosed );
				CopyPositionsTo( polyline );
				return polyline;
			}

			public Polyline3DT<T> ToPolyline3DT() {
				Polyline3DT<T> polyline = new Polyline3DT<T>( Count, IsClosed );
				CopyPointsTo( polyline );
				return polyline;
			}
		}

		/// <summary>One end of a partial path, to which an edge adds its points.</summary>
		internal abstract class PathEnd {
			public PartialPath Path;

			public abstract void AddPoint( Point3DT<T> point );

			public abstract void AddPointIfNew( Point3DT<T> point );

			public abstract bool EndsAt( Point3DT<T> point );

			public abstract void SetEdge( MonotoneEdge edge );

			public abstract PathEnd CreateOpposite();

			public abstract bool IsFront {
				get;
			}

			public abstract bool IsBack {
				get;
			}

			public abstract MonotoneEdge Edge {
				get;
			}

			public override string ToString() {
				return string.Format( "{0} {1}", IsFront ? "Front" : "Back", Path );
			}

			protected PathEnd() {
			}
		}

		internal class FrontPathEnd : PathEnd {
			public FrontPathEnd( PartialPath path ) {
				Path = path;
			}

			public override void AddPoint( Point3DT<T> point ) {
				Path.AddFirst( point );
			}

			public override void AddPointIfNew( Point3DT<T> point ) {
				if ( Path.First != null && Path.First.Point == point )
					return;
				Path.AddFirst( point );
			}

			public override bool EndsAt( Point3DT<T> point ) {
				if ( Path.First == null )
					return false;
				return Path.First.Point == point;
			}

			public override void SetEdge( MonotoneEdge edge ) {
				Path.FrontEdge = edge;
			}

			public override PathEnd CreateOpposite() {
				return new BackPathEnd( Path );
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

			public override MonotoneEdge Edge {
				get {
					return Path.FrontEdge;
				}
			}
		}

		internal class BackPathEnd : PathEnd {
			public BackPathEnd( PartialPath path ) {
				Path = path;
			}

			public override void AddPoint( Point3DT<T> point ) {
				Path.AddLast( point );
			}

			public override void AddPointIfNew( Point3DT<T> point ) {
				if ( Path.Last != null && Path.Last.Point == point )
					return;
				Path.AddLast( point );
			}

			public override bool EndsAt( Point3DT<T> point ) {
				if ( Path.Last == null )
					return false;
				return Path.Last.Point == point;
			}

			public override void SetEdge( MonotoneEdge edge ) {
				Path.BackEdge = edge;
			}

			public override PathEnd CreateOpposite() {
				return new FrontPathEnd( Path );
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

			public override MonotoneEdge Edge {
				get {
					return Path.BackEdge;
				}
			}
		}

		/// <summary>Crossing of two edges within a scanbeam.</summary>
		internal partial class Intersection : IComparable<Intersection> {
			public Point3DT<T> Point;
			public MonotoneEdge Edge1;
			public MonotoneEdge Edge2;
			public int Index1;
			public int Index2;

			public Intersection( MonotoneEdge edge1, MonotoneEdge edge2, int index1, int index2, Point3DT<T> point ) {
				Edge1 = edge1;
				Index2 = index2;
				Edge2 = edge2;
				Index1 = index1;
				Point = point;
			}

			public IntersectionType GetIntersectionType( IGarlaviaClipOperation clipOperation ) {
				return clipOperation.GetIntersectionType( Edge1.Side, Edge1.IsClipRegion, Edge2.Side, Edge2.IsClipRegion );
			}

			/// <summary>
			/// The order of <see cref="IntersectionComparer"/> with no tolerance.
			/// </summary>
			public int CompareTo( Intersection other ) {
				return ExactComparer.Compare( this, other );
			}

			private static readonly IntersectionComparer ExactComparer = new IntersectionComparer( 0 );

			public override string ToString() {
				return string.Format( "{0} {1} {2}", Point, Edge1, Edge2 );
			}

			internal class IntersectionComparer : IComparer<Intersection> {
				private double tolerance;

				public IntersectionComparer( double tolerance ) {
					this.tolerance = tolerance;
				}

				/// <summary>
				/// Y values within tolerance tie: with tolerance 1e-6, 2.0000004 and 2.0 are level.
				/// Level crossings that share a non-horizontal edge are ordered by x along that
				/// edge from bottom to top; other ties fall back to Index1 ascending, then Index2
				/// descending.
				/// </summary>
				public int Compare( Intersection a, Intersection b ) {
					if ( a.Point.Y < b.Point.Y - tolerance )
						return -1;
					if ( a.Point.Y > b.Point.Y + tolerance )
						return 1;
					MonotoneEdge sharedEdge = null;
					if ( a.Edge1 == b.Edge1 )
						sharedEdge = a.Edge1;
					else if ( a.Edge1 == b.Edge2 )
						sharedEdge = a.Edge1;
					else if ( a.Edge2 == b.Edge1 )
						sharedEdge = a.Edge2;
					else if ( a.Edge2 == b.Edge2 )
						sharedEdge = a.Edge2;
					if ( sharedEdge != null && !sharedEdge.IsHorizontal ) {
						// Order along the shared edge.
						if ( sharedEdge.Top.X > sharedEdge.Bottom.X ) {
							if ( a.Point.X < b.Point.X )
								return -1;
							if ( a.Point.X > b.Point.X )
								return 1;
						}
						else {
							if ( a.Point.X < b.Point.X )
								return 1;
							if ( a.Point.X > b.Point.X )
								return -1;
						}
					}
					if ( a.Index1 < b.Index1 )
						return -1;
					if ( a.Index1 > b.Index1 )
						return 1;
					if ( a.Index2 > b.Index2 )
						return -1;
					if ( a.Index2 < b.Index2 )
						return 1;
					return 0;
				}
			}
		}

		/// <summary>Event along the sweep within a scanbeam, ordered on x and then priority.</summary>
		internal abstract class SweepEvent : IComparable<SweepEvent> {
			public abstract void Process( BaseClipper clipper );

			public abstract double X {
				get;
			}

			public abstract int Priority {
				get;
			}

			public int CompareTo( SweepEvent other ) {
				if ( X < other.X )
					return -1;
				if ( X > other.X )
					return 1;
				return MathUtil.Compare( Priority, other.Priority );
			}

			public override string ToString() {
				return X.ToString();
			}

			protected SweepEvent() {
			}
		}

		/// <summary>Walks the active edges from left to right.</summary>
		private class EdgeEvent : SweepEvent {
			public MonotoneEdge Edge;
			public int Index;

			public override double X {
				get {
					return Edge.CurrentX;
				}
			}

			public override int Priority {
				get {
					return 1;
				}
			}

			public override void Process( BaseClipper clipper ) {
				Edge.Process( clipper, Index );
				// Records which active edge the sweep has reached, so the next group can start
				// from there.
				clipper.currentIndex = Index;
				Index++;
				if ( Index < clipper.activeEdges.Count ) {
					Edge = clipper.activeEdges[ Index ];
					clipper.events.InsertNew( this );
				}
			}

			internal void Set( MonotoneEdge edge, int index ) {
				Edge = edge;
				Index = index;
			}

			public override string ToString() {
				if ( Edge != null )
					return Edge.ToString();
				return "(no edge)";
			}

			public EdgeEvent() {
			}
		}

		/// <summary>Marks an x-coordinate at which the sweep must stop.</summary>
		private class PositionEvent : SweepEvent {
			private double x;

			public PositionEvent( double x ) {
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

			public override void Process( BaseClipper clipper ) {
			}
		}

		/// <summary>Connects a contributing polygon edge to the output.</summary>
		internal abstract class BoundConnector {
			public abstract bool Connect( BaseClipper clipper, MonotoneEdge edge, bool inside );

			protected BoundConnector() {
			}

			/// <summary>Hands an existing path end over to the edge.</summary>
			internal class BoundJoiner : BoundConnector {
				private MonotoneEdge boundEdge;
				private PathEnd boundEnd;

				public void Set( MonotoneEdge edge, PathEnd end ) {
					boundEdge = edge;
					boundEnd = end;
				}

				/// <summary>
				/// The edge takes over the existing end from whichever edge held it; no point is
				/// added when it is the same edge.
				/// </summary>
				public override bool Connect( BaseClipper clipper, MonotoneEdge edge, bool inside ) {
					MonotoneEdge previousEdge = boundEnd.Edge;
					if ( previousEdge != null )
						previousEdge.Output = null;
					edge.Output = boundEnd;
					return boundEdge != edge;
				}

				public BoundJoiner() {
				}
			}

			/// <summary>Starts a new polygon between a pending edge and the edge.</summary>
			internal class PolygonStarter : BoundConnector {
				public MonotoneEdge Edge;

				/// <summary>
				/// The pending edge and this edge start a new polygon, oriented by AttachPathEnds.
				/// </summary>
				public override bool Connect( BaseClipper clipper, MonotoneEdge edge, bool inside ) {
					PartialPolygon polygon = clipper.NewPolygon();
					clipper.AttachPathEnds( polygon, Edge, edge, inside );
					return true;
				}

				public PolygonStarter() {
				}
			}
		}
	}
}
