/*
 * Wraps a general shape, measuring its bounding box once at construction so later AddToBounds
 * calls reuse it, while iteration and HasSegments go to the wrapped shape.
 */
namespace QUAVIRA.Math.Geometry {

	public class CachedBoundsShape2D: IShape2D {

		public CachedBoundsShape2D( GeneralShape2D wrappedShape ) {
			shape = wrappedShape;
			cachedBounds = new Bounds2D();
			wrappedShape.AddToBounds( cachedBounds );
			// Corners run Min, (Max.X, Min.Y), Max, (Min.X, Max.Y), each one sharing a box edge
			// with the next.
			corners = cachedBounds.Initialized ? new Point2D[] { cachedBounds.Min, new Point2D( cachedBounds.Max.X, cachedBounds.Min.Y ), cachedBounds.Max, new Point2D( cachedBounds.Min.X, cachedBounds.Max.Y ) } : null;
			// A shape that adds no points leaves both the cache and the corners null, so
			// AddToBounds then adds nothing.
			if( !cachedBounds.Initialized )
				cachedBounds = null;
		}

		public void AddToBounds( Bounds2D bounds ) {
			if( cachedBounds != null )
				bounds.Update( cachedBounds );
		}

		public ISegment2DIterator CreateIterator() {
			return shape.CreateIterator();
		}

		public bool HasSegments =>
			shape.HasSegments;

		internal GeneralShape2D WrappedShape =>
			shape;

		internal Point2D[] Corners =>
			corners;

		private readonly GeneralShape2D shape;
		private readonly Bounds2D cachedBounds;
		private readonly Point2D[] corners;
	}

}
