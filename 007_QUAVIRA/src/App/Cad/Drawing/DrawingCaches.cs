/*
 * Holds three object caches, for 2D curves, 4D curves and 2D bounds, and can check that none has
 * objects in use.
 */
using QUAVIRA.Math.Geometry;
using QUAVIRA.Math;
using QUAVIRA.Memory;

namespace QUAVIRA.Cad.Drawing {
	internal class DrawingCaches {
		public ObjectCache<BSplineCurve2D> Curve2DCache => curve2DCache;
		public ObjectCache<BSplineCurve4D> Curve4DCache => curve4DCache;
		public ObjectCache<Bounds2D> Bounds2DCache => bounds2DCache;

		/// <summary>
		/// Virtual, so a subclass can override this check.
		/// </summary>
		internal virtual void AssertCachesUnused() {
			curve2DCache.AssertUsedCountIsZero();
			curve4DCache.AssertUsedCountIsZero();
			bounds2DCache.AssertUsedCountIsZero();
		}

		/// <summary>
		/// Each cache gets a factory for new objects and a delegate that empties one: Clear for
		/// curves, Reset for bounds.
		/// </summary>
		private ObjectCache<BSplineCurve2D> curve2DCache = new ObjectCache<BSplineCurve2D>(
			() => new BSplineCurve2D(),
			curve => curve.Clear()
		);
		private ObjectCache<BSplineCurve4D> curve4DCache = new ObjectCache<BSplineCurve4D>(
			() => new BSplineCurve4D(),
			curve => curve.Clear()
		);
		private ObjectCache<Bounds2D> bounds2DCache = new ObjectCache<Bounds2D>(
			() => new Bounds2D(),
			bounds => bounds.Reset()
		);
	}
}
