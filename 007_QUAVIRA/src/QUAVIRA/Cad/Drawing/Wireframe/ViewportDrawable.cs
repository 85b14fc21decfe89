/*
 * Draws a viewport entity's contents using the viewport's own transform, with the viewport set as
 * the context's current viewport. Drawing and clipping replace the context transform with the
 * viewport transform instead of stacking on it, while corner collection adds the viewport
 * transform as a pre-transform. Each path puts back the previous transform and viewport. The plain
 * GetBounds and Draw entry points throw, so drawing goes through the DrawAfterVisibilityTest
 * override or through the ViewportInstance made by CreateInstance.
 */
using System;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Drawing.Wireframe
{
	/// <summary>
	/// An entity drawable that sets up its own view port during drawing.
	/// </summary>
	internal class ViewportDrawable : EntityDrawable, GroupDrawable, IDrawable, IDrawableWithOptionalBounds, IDrawableFactory
	{
		public ViewportDrawable(DxfViewport viewport) : base(viewport)
		{
		}

		public override IBounds3D GetBounds(DrawableDrawContext context,
			out bool isFinal)
		{
			throw new NotSupportedException();
		}

		public override void Draw(DrawableDrawContext context, IDrawer2D drawer)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// The base drawing runs with the viewport and its transform in place; afterwards the
		/// transform is restored first and then the viewport.
		/// </summary>
		protected override void DrawAfterVisibilityTest(DrawableDrawContext context,
			IDrawer2D drawer)
		{
			var previousViewport = context.Viewport;
			context.SetViewport((DxfViewport)Entity);
			ITransform4D previousTransform = PushViewportTransform(context, dropZ: false);
			base.DrawAfterVisibilityTest(context, drawer);
			context.RestoreTransformFrom(previousTransform);
			context.SetViewport(previousViewport);
		}

		/// <summary>
		/// Does the same setup as DrawAfterVisibilityTest and also makes the viewport the current
		/// entity while the action runs. The previous entity is restored last.
		/// </summary>
		private void RunInViewport(DrawableDrawContext context, Action action)
		{
			var previousEntity = context.SetCurrentEntity(Entity);
			var previousViewport = context.Viewport;
			context.SetViewport((DxfViewport)Entity);
			ITransform4D previousTransform = PushViewportTransform(context, dropZ: false);
			action();
			context.RestoreTransformFrom(previousTransform);
			context.SetViewport(previousViewport);
			context.CurrentEntity = previousEntity;
		}

		private ITransform4D PushViewportTransform(DrawableDrawContext context, bool dropZ)
		{
			Matrix4D viewportTransform = GetViewportTransform(dropZ);
			return context.ReplaceTransform(viewportTransform);
		}

		private Matrix4D GetViewportTransform(bool dropZ)
		{
			Matrix4D viewportTransform = ((DxfViewport)Entity).GetTransform();
			if (dropZ)
			{
				viewportTransform.M20 = 0;
				viewportTransform.M21 = 0;
				viewportTransform.M22 = 0;
				viewportTransform.M23 = 0;
			}

			return viewportTransform;
		}

		/// <summary>
		/// Clipping also replaces the transform with the viewport transform, so the child is
		/// clipped in the same space it is drawn in.
		/// </summary>
		public override InsideTestResult Clip(DrawableDrawContext context, out IDrawable result)
		{
			var viewport = (DxfViewport)Entity;
			var previousTransform = context.ReplaceTransform(viewport.GetTransform());
			var previousViewport = context.Viewport;
			context.SetViewport((DxfViewport)Entity);
			InsideTestResult testResult = base.Clip(context, out result);
			context.SetViewport(previousViewport);
			context.RestoreTransformFrom(previousTransform);
			return testResult;
		}

		/// <summary>
		/// Builds a drawable for the same viewport entity around the given child.
		/// </summary>
		public override EntityDrawable CreateNew(IDrawable drawable)
		{
			var newDrawable = new ViewportDrawable((DxfViewport)Entity);
			newDrawable.Drawable = drawable;
			return newDrawable;
		}

		/// <summary>
		/// World bounds come from the viewport rectangle alone, not from its contents. The four
		/// corners lie at the center plus or minus half the size, at z 0, and are mapped through
		/// the current OCS-to-DCS matrix. For example, a center of (10, 20) and a size of (4, 2)
		/// give the corners (8, 19), (12, 19), (12, 21) and (8, 21).
		/// </summary>
		public override void GetWorldBounds(DrawableDrawContext context, Bounds3D bounds,
			bool includeAll)
		{
			var viewport = (DxfViewport)Entity;
			Point3D center = viewport.Center;
			Size2D size = viewport.Size;
			Point3D[] corners =
			{
				new Point3D(center.X - size.X * 0.5,
					center.Y - size.Y * 0.5, 0),
				new Point3D(center.X + size.X * 0.5,
					center.Y - size.Y * 0.5, 0),
				new Point3D(center.X + size.X * 0.5,
					center.Y + size.Y * 0.5, 0),
				new Point3D(center.X - size.X * 0.5,
					center.Y + size.Y * 0.5, 0),
			};
			Matrix4D ocsToDcs = context.CurrentCoordSystem.OcsToDcs;
			foreach (Point3D corner in corners)
			{
				bounds.Update(ocsToDcs.Transform(corner));
			}
		}

		/// <summary>
		/// The child instance is created while this viewport is current, and then the previous
		/// viewport comes back; the transform is not changed here.
		/// </summary>
		IDrawableInstance IDrawableFactory.CreateInstance(DrawableDrawContext context)
		{
			DxfViewport previousViewport = context.Viewport;
			context.SetViewport((DxfViewport)Entity);
			var instance =
				new EmptyDrawableInstance.ViewportInstance(this, ((IDrawableFactory)Drawable).CreateInstance(context));
			context.SetViewport(previousViewport);
			return instance;
		}

		void GroupDrawable.ApplyBounds(DrawableDrawContext context,
			IDrawableInstance instance)
		{
			RunInViewport(context, () => { instance.CalculateBounds(context); });
		}

		/// <summary>
		/// This is only called from the wrapped ViewportInstance, so we don't draw the children, simply tell them
		/// what to draw.
		/// </summary>
		void GroupDrawable.Draw(DrawableDrawContext context, IDrawer2D drawer, bool withClip,
			IDrawableInstance instance)
		{
			RunInViewport(context, () => { instance.Draw(context, drawer, withClip); });
		}

		void GroupDrawable.CollectCorners(CoordSystemContext context,
			Action<Point3D> cornerHandler, IDrawableInstance instance)
		{
			// Corners are collected with the viewport transform pushed as a pre-transform on top
			// of the current one, whereas drawing replaces the current transform.
			Matrix4D viewportTransform = GetViewportTransform(false);
			CoordSystemContext.State state = context.SetPreTransform(viewportTransform,
				false);
			instance.CollectBoundsCorners(context, cornerHandler);
			state.RestoreState(context);
		}
	}
}
