/*
 * ClippedDrawable wraps an inner drawable with a clipper. Its Clip swaps in a fresh ClipScope that
 * names this wrapper, clips the inner drawable under that scope, and then restores the caller's
 * scope. It then hands the outcome to a ClipResultDrawable, which clips again against whatever
 * scope encloses it. A ClipResultDrawable stores the drawable it replaces, the substituting
 * clipped drawable and the inside-test result, so nested clips chain one result onto the next.
 * Both types draw only through instances made by CreateInstance, which wrap the instance of the
 * inner or substituting drawable; their plain Draw throws.
 */
using System;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Drawing.Wireframe
{
	/// <summary>
	/// ClipTest always answers true and GetBounds gives no bounds, so this wrapper is never culled
	/// by its own extent; all the work happens in Clip.
	/// </summary>
	internal class ClippedDrawable : DrawableBase, IDrawableFactory, GroupDrawable, IDrawable, IDrawableWithOptionalBounds
	{
		IClipper3D m_clipper;
		IDrawable m_drawable;

		public ClippedDrawable(IClipper3D clipper, IDrawable drawable)
		{
			m_clipper = clipper;
			m_drawable = drawable;
		}

		public IClipper3D Clipper
		{
			get { return m_clipper; }
			set { m_clipper = value; }
		}

		public IDrawable Inner
		{
			get { return m_drawable; }
			set { m_drawable = value; }
		}

		public override bool ClipTest(DrawableDrawContext drawContext, ref bool hasInside)
		{
			return true;
		}

		public override IBounds3D GetBounds(DrawableDrawContext drawContext, out bool hasInside)
		{
			hasInside = false;
			return null;
		}

		public override void Draw(DrawableDrawContext drawContext, IDrawer2D drawer)
		{
			// Drawing goes through CreateInstance and the Draw overload that takes an
			// IDrawableInstance.
			throw new NotSupportedException();
		}

		public override InsideTestResult Clip(DrawableDrawContext drawContext, out IDrawable drawable)
		{
			IDrawable clippedDrawable;
			// Keep the caller's scope so it can be put back once the inner drawable has been
			// clipped.
			ClipScope csContext = drawContext.ContextState;
			// The new scope starts at the current coordinate depth with an identity matrix, so the
			// inner drawable clips in this wrapper's own frame.
			drawContext.ContextState = new ClipScope(this, Matrix4D.Identity, drawContext.CurrentCsDepth);
			InsideTestResult insideTestResult = m_drawable.Clip(drawContext, out clippedDrawable);
			// Restoring before building the result is required: the ClipResultDrawable must then
			// clip against the enclosing scope, not this one.
			drawContext.ContextState = csContext;

			// This wrapper is passed both as the clipper and as the original that the clipped
			// drawable replaces.
			ClipResultDrawable result = new ClipResultDrawable(this, this, clippedDrawable, insideTestResult);
			return result.Clip(drawContext, out drawable);
		}

		public override void GetWorldBounds(DrawableDrawContext drawContext, Bounds3D bounds3, bool includeInvisibleEntities)
		{
		}

		public IDrawableInstance CreateInstance(DrawableDrawContext drawContext)
		{
			// The inner drawable must implement IDrawableFactory; otherwise the cast yields null
			// and the call fails.
			return new EmptyDrawableInstance.GroupInstance(this, ( m_drawable as IDrawableFactory ).CreateInstance(drawContext));
		}

		public void ApplyBounds(DrawableDrawContext drawContext, IDrawableInstance drawable)
		{
			// Bounds come from the instance itself, which wraps the inner drawable's instance.
			drawable.CalculateBounds(drawContext);
		}

		public void Draw(DrawableDrawContext drawContext, IDrawer2D drawer, bool draw2DLinesOnTop, IDrawableInstance drawable)
		{
			drawable.Draw(drawContext, drawer, draw2DLinesOnTop);
		}

		void GroupDrawable.CollectCorners(CoordSystemContext csContext, Action<Point3D> addPoint, IDrawableInstance model)
		{
			model.CollectBoundsCorners(csContext, addPoint);
		}
	}

	/// <summary>
	/// Holds the result of one clip: the drawable it replaces, the clipped substitute and the
	/// inside-test result. It forwards bounds and instance creation to the substitute, and its Clip
	/// can chain a new result when an outer scope clips again.
	/// </summary>
	internal class ClipResultDrawable : IDrawable, IDrawableWithOptionalBounds, IDrawableFactory, GroupDrawable
	{
		private ClippedDrawable m_clipSquareClipper;
		private IDrawable m_originalDrawable;
		private IDrawable m_substitutingDrawable;
		private InsideTestResult m_insideTestResult;

		public int CsDepthOffset
		{
			get { return 0; }
		}

		public ClipResultDrawable()
		{
		}

		public ClipResultDrawable(ClippedDrawable clipSquareClipper, IDrawable originalDrawable, IDrawable substitutingDrawable, InsideTestResult insideTestResult)
		{
			m_clipSquareClipper = clipSquareClipper;
			m_originalDrawable = originalDrawable;
			m_substitutingDrawable = substitutingDrawable;
			m_insideTestResult = insideTestResult;
		}

		public IBounds3D GetBounds(DrawableDrawContext drawContext, out bool hasInside)
		{
			// Bounds are those of the substitute, not of the original.
			return m_substitutingDrawable.GetBounds(drawContext, out hasInside);
		}

		public void Draw(DrawableDrawContext drawContext, IDrawer2D drawer)
		{
			throw new NotSupportedException();
		}

		public InsideTestResult Clip(DrawableDrawContext drawContext, out IDrawable drawable)
		{
			// With no enclosing scope there is nothing more to clip, so the stored result and this
			// instance are returned unchanged.
			if (drawContext.ContextState == null)
			{
				drawable = this;
				return m_insideTestResult;
			}
			InsideTestResult result;
			// Outside stays Outside, and the substitute is not clipped again.
			if (m_insideTestResult == InsideTestResult.Outside)
			{
				drawable = this;
				result = InsideTestResult.Outside;
			}
			else
			{
				IDrawable clippedDrawable;
				// Clip the substitute against the current scope and chain a new result whose
				// clipper comes from that scope.
				result = m_substitutingDrawable.Clip(drawContext, out clippedDrawable);
				drawable = new ClipResultDrawable(drawContext.ContextState.ClipSquareClipper, this, clippedDrawable, result);
				// Keep a partial result partial. For example, if the inner clip gave BothSides and
				// the outer clip gives Inside, the overall result is BothSides. Any outer Outside
				// or BothSides passes through as is.
				if (m_insideTestResult == InsideTestResult.BothSides && result == InsideTestResult.Inside)
					result = InsideTestResult.BothSides;
			}
			return result;
		}

		public void GetWorldBounds(DrawableDrawContext drawContext, Bounds3D bounds3, bool includeInvisibleEntities)
		{
			m_substitutingDrawable.GetWorldBounds(drawContext, bounds3, includeInvisibleEntities);
		}

		public IDrawable BoundsDrawable
		{
			get { return this; }
		}

		public IBounds3D Bounds
		{
			get { return null; }
		}

		public bool ClipTest(DrawableDrawContext drawContext, ref bool hasInside)
		{
			// Clipping of this type goes through Clip; ClipTest is not supported.
			throw new NotSupportedException();
		}

		public IDrawableInstance CreateInstance(DrawableDrawContext drawContext)
		{
			// The substitute must implement IDrawableFactory, or the cast yields null and the call
			// fails.
			return new EmptyDrawableInstance.GroupInstance(this, ( m_substitutingDrawable as IDrawableFactory ).CreateInstance(drawContext));
		}

		public void ApplyBounds(DrawableDrawContext drawContext, IDrawableInstance drawable)
		{
			drawable.CalculateBounds(drawContext);
		}

		public void Draw(DrawableDrawContext drawContext, IDrawer2D drawer, bool draw2DLinesOnTop, IDrawableInstance drawable)
		{
			drawable.Draw(drawContext, drawer, draw2DLinesOnTop);
		}

		void GroupDrawable.CollectCorners(CoordSystemContext csContext, Action<Point3D> addPoint, IDrawableInstance model)
		{
			model.CollectBoundsCorners(csContext, addPoint);
		}
	}
}
