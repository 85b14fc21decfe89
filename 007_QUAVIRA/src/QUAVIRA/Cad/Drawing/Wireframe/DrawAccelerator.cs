using QUAVIRA.Cad.Drawing;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Drawing.Wireframe
{
	/// <summary>
	/// Class for accelerating <see cref="IDrawable"/>s that are drawn repeatedly.
	/// </summary>
	/// <remarks>
	/// The bounds of the drawable instance are calculated once, when the accelerator is constructed.
	/// </remarks>
	public class DrawAccelerator
	{
		/// <summary>
		/// Constructs an instance.
		/// </summary>
		/// <param name="context">The drawing context.</param>
		/// <param name="drawable">The drawable being accelerated.</param>
		public DrawAccelerator(DrawableDrawContext context, IDrawable drawable)
		{
			_drawable = drawable;
			// The cast assumes every accelerated drawable also implements IDrawableFactory; any
			// other drawable throws an InvalidCastException here.
			_drawableInstance = ((IDrawableFactory)drawable).CreateInstance(context);
			// Bounds are calculated against the current coordinate system, so when none is set
			// identity transforms are installed first and the bounds come out in the drawable's
			// own coordinates.
			if (context.CurrentCoordSystem == null)
				context.SetTransforms(Matrix4D.Identity, Matrix4D.Identity, false);
			// Done once here so that later Draw calls reuse the stored bounds instead of
			// recalculating them.
			_drawableInstance.CalculateBounds(context);
		}

		/// <summary>
		/// Draws this instance.
		/// </summary>
		/// <param name="drawContext">The drawing context.</param>
		/// <param name="drawer">The drawer instance to draw to.</param>
		/// <param name="skipClipTest">Flag indicating whether the clip test was already performed.</param>
		public void Draw(DrawableDrawContext drawContext, IDrawer2D drawer, bool skipClipTest)
		{
			// When skipClipTest is true the caller has already tested the bounds against the clip
			// region, so the instance can skip that test.
			_drawableInstance.Draw(drawContext, drawer, skipClipTest);
		}

		IDrawable _drawable;
		IDrawableInstance _drawableInstance;
	}

	/// <summary>
	/// Drawable with bounds.
	/// </summary>
	internal class BoundedDrawable : IDrawableWithOptionalBounds
	{
		public BoundedDrawable(IDrawable drawable, IBounds3D bounds)
		{
			_drawable = drawable;
			_bounds = bounds;
		}

		/// <summary>
		/// Gets or sets the drawable.
		/// </summary>
		public IDrawable BoundsDrawable
		{
			get { return _drawable; }
			set { _drawable = value; }
		}

		/// <summary>
		/// Gets or sets the bounds.
		/// </summary>
		public IBounds3D Bounds
		{
			get { return _bounds; }
			set { _bounds = value; }
		}

		/// <summary>
		/// Clip test.
		/// </summary>
		public bool ClipTest(DrawableDrawContext drawContext, ref bool fullyContained)
		{
			// The bounds test reports through fullyContained whether the bounds lie wholly inside
			// the clip region, letting callers skip further clipping.
			return DrawableBase.TestBounds(drawContext, this, ref fullyContained);
		}

		private IDrawable _drawable;
		private IBounds3D _bounds;
	}
}
