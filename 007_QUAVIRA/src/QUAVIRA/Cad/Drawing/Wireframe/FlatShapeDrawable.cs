/*
 * Wraps a flat shape with its transformation as a drawable. Bounds are built lazily from the
 * shape's 2D extents, clipping goes through a PathShape made from the same shape, and drawing
 * hands the shape and the current OcsToDcs to the drawer.
 */
using QUAVIRA.Collections.Generic;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Drawing.Wireframe
{
	internal class FlatShapeDrawable : DrawableBase
	{
		public FlatShapeDrawable(FlatShape4D bezierPath)
		{
			this.bezierPath = bezierPath;
		}

		/// <summary>
		/// Null until GetBounds has run once.
		/// </summary>
		public override IBounds3D Bounds
		{
			get { return bounds; }
		}

		public override bool ClipTest(DrawableDrawContext drawContext, ref bool clippedBounds)
		{
			return TestBounds(drawContext, this, ref clippedBounds);
		}

		public override IBounds3D GetBounds(DrawableDrawContext drawContext, out bool clippedBounds)
		{
			clippedBounds = true;
			// Computed once and cached: the extents in the shape's own plane are placed in 3D by
			// its transformation.
			if (bounds == null)
			{
				Bounds2D boundsOcs = new Bounds2D();
				bezierPath.FlatShape.AddToBounds(boundsOcs);
				bounds = new OrientedRectangle3D(boundsOcs, bezierPath.Transformation);
			}
			return bounds;
		}

		public override InsideTestResult Clip(DrawableDrawContext drawContext, out IDrawable clippedDrawable)
		{
			InsideTestResult result = PathShape.CreateFromShape4D(
				drawContext, bezierPath).Clip(drawContext, out clippedDrawable);
			if (result == InsideTestResult.Inside)
			{
				// Nothing was clipped, so this drawable is used as it is.
				clippedDrawable = this;
			}
			return result;
		}

		public override void Draw(DrawableDrawContext drawContext, IDrawer2D drawer)
		{
			drawer.DrawFlatBezierPath(bezierPath, drawContext.CurrentCoordSystem.OcsToDcs);
		}

		public override void GetWorldBounds(DrawableDrawContext drawContext, Bounds3D worldBounds, bool projectInsteadOfClip)
		{
			bezierPath.UpdateBounds(worldBounds, drawContext.CurrentCoordSystem.OcsToDcs);
		}

		private FlatShape4D bezierPath;
		private IBounds3D bounds;
	}
}
