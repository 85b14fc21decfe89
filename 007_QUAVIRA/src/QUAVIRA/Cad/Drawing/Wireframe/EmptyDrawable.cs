using QUAVIRA.Cad.Drawing;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Drawing.Wireframe
{
	/// <summary>
	/// An empty drawable, permanently not visible.
	/// </summary>
	internal class EmptyDrawable : IDrawable, IDrawableWithOptionalBounds, IDrawableFactory
	{
		/// <summary>
		/// A private constructor means Empty is the only instance.
		/// </summary>
		private EmptyDrawable() {}

		#region IDrawable Members
		/// <summary>
		/// The CS depth above OCS CS at which this drawable should be drawn.
		/// </summary>
		public int CsDepthOffset
		{
			// The depth offset is fixed at zero because nothing is ever drawn.
			get { return 0; }
			// set is not supported.
		}

		///<summary>
		/// Gets the bounds of the drawable in the OCS of the current context.
		///</summary>
		public IBounds3D? GetBounds(DrawableDrawContext context, out bool transformed)
		{
			transformed = true;
			// A null result means there are no bounds to test or accumulate.
			return null;
		}

		/// <summary>
		/// Draw the drawable to a drawer.
		/// </summary>
		/// <param name="context">Draw context to use for the drawing.</param>
		/// <param name="drawer">The drawer to draw to.</param>
		public void Draw(DrawableDrawContext context, IDrawer2D drawer)
		{}

		/// <summary>
		/// Gets the world-axis aligned bounds of this drawable in the viewer world CS.
		/// </summary>
		/// <param name="context">The draw context with which this request is made.</param>
		/// <param name="worldBounds">Bounds into which the world bounds are added.</param>
		/// <param name="byZoomExtents">Whether to include only what we want included as bounds for zoom extents.</param>
		public void GetWorldBounds(DrawableDrawContext context, Bounds3D worldBounds,
		                           bool byZoomExtents)
		{}

		/// <summary>
		/// Clips this drawable against the clipping planes in a draw context.
		/// </summary>
		/// <param name="context">The draw context for which the clipping should be performed.</param>
		/// <param name="clippedDrawable">Gets the result of the clip.</param>
		/// <returns>Whether the drawable was inside, outside or crossed the clipping planes.</returns>
		public InsideTestResult Clip(DrawableDrawContext context, out IDrawable clippedDrawable)
		{
			// Clipping empty content yields itself, reported as Inside so callers keep the same
			// shared instance.
			clippedDrawable = this;
			return InsideTestResult.Inside;
		}

		IDrawableInstance IDrawableFactory.CreateInstance(DrawableDrawContext context)
		{
			// Every context gets the same shared instance, so no per-draw allocation is made.
			return EmptyDrawableInstance.Shared;
		}

		/// <summary>
		/// Whether a drawable is visible under a draw context.
		/// </summary>
		/// <returns>Always false.</returns>
		public bool ClipTest(DrawableDrawContext context, ref bool allInside)
		{
			// It is never visible, so callers can skip Clip and Draw entirely.
			return false;
		}
		#endregion

		#region IDrawableWithOptionalBounds Members
		/// <summary>
		/// Get the bounds expected to be returned from GetBounds.
		/// </summary>
		public IBounds3D? Bounds => null;

		/// <summary>
		/// Get a drawable really representing the bounds or null, if its not clear/available.
		/// </summary>
		public IDrawable BoundsDrawable
		{
			get { return this; }
		}
		#endregion

		/// <summary>
		/// The empty drawable singleton.
		/// </summary>
		public static readonly EmptyDrawable Empty = new EmptyDrawable();
	}
}
