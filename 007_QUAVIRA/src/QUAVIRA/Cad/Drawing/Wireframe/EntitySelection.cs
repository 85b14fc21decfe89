/*
 * Hit-tests a drawable against a click point or a drag rectangle in display coordinates, and
 * records which entities end up selected. UpdateSelection converts the two WCS corners to DCS,
 * picks a point drawer or a rectangle drawer, and redraws the whole drawable instance through it.
 * The drawable calls BeginEntity and EndEntity around each entity and calls the drawing methods in
 * between. The drawers paint nothing: each drawing call only tests its geometry and marks the
 * current entity as hit. The drawers write straight into the owner's selection lists and flags, so
 * the mode stored by UpdateSelection governs the whole pass.
 */
using System;
using System.Collections.Generic;

using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.Actions;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Collections.Generic;
using QUAVIRA.Drawing;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Drawing.Wireframe
{
	/// <summary>
	/// Entity selection.
	/// </summary>
	public class EntitySelection : IEntitySelection
	{
		/// <summary>
		/// drawContext must not be null, because its Config is read here once and kept in config.
		/// </summary>
		public EntitySelection(
			DrawableDrawContext drawContext, IDrawableInstance drawableInstance,
			Func<DxfImageDef, IBitmap> getBitmap)
		{
			this.drawContext = drawContext;
			this.config = drawContext.Config;
			this.drawableInstance = drawableInstance;
			this.getBitmap = getBitmap;
		}

		/// <summary>
		/// Replacing the instance only affects later UpdateSelection calls; the current lists stay
		/// as they are.
		/// </summary>
		public IDrawableInstance DrawableInstance
		{
			get { return drawableInstance; }
			set { drawableInstance = value; }
		}

		/// <summary>
		/// This is the live list, not a copy: each UpdateSelection call clears and refills it, so
		/// callers that need the result later should copy it.
		/// </summary>
		public List<RenderedEntityInfo> SelectedEntities
		{
			get { return selected; }
		}

		/// <summary>
		/// Drawers call this when they hit-test an image entity. The default reads
		/// DxfImageDef.Bitmap, and a null result makes the drawer skip the image.
		/// </summary>
		public Func<DxfImageDef, IBitmap> GetBitmap
		{
			get { return getBitmap; }
			set { getBitmap = value; }
		}

		/// <summary>
		/// p0Wcs and p1Wcs are the two pick corners in world coordinates. The flag and the
		/// operation are stored in fields because the drawers read them during the draw pass.
		/// </summary>
		public void UpdateSelection(
			Point3D p0Wcs, Point3D p1Wcs, bool clearCurrentSelection,
			SelectionUpdateOperation selectionUpdateOperation)
		{
			this.clearCurrentSelection = clearCurrentSelection;
			this.selectionUpdateOperation = selectionUpdateOperation;
			// With clearing plus SetSelection, every instance in the current list is unflagged and
			// the lists are emptied, and no hit test runs.
			if (clearCurrentSelection &&
				selectionUpdateOperation == SelectionUpdateOperation.SetSelection)
			{
				foreach (IEntityDrawableInstance entityDrawableInstance in selectedInstances)
				{
					entityDrawableInstance.IsSelected = false;
				}
				ResetSelectionData();
				return;
			}
			// The lists are emptied before the pass. BeginEntity re-adds entities that are still
			// flagged, so the lists are rebuilt from the flags on the instances.
			ResetSelectionData();
			Matrix4D ocsToDcs = drawContext.CurrentCoordSystem.OcsToDcs;
			Point2D p0Dcs = ocsToDcs.TransformTo2D(p0Wcs);
			Point2D p1Dcs = ocsToDcs.TransformTo2D(p1Wcs);
			// ApplyLineType is switched off for the hit-test pass and put back to its old value at
			// the end.
			bool oldApplyLineType = config.ApplyLineType;
			config.ApplyLineType = false;
			// Example: with NodeSize 4, a point pick gets selectionEpsilon 2, so a pick at
			// (100,100) tests the box 98..102 on both axes.
			if (Point2D.AreApproxEqual(p0Dcs, p1Dcs, config.NodeSize))
			{
				PointSelectionDrawer pointSelectionDrawer = new PointSelectionDrawer(
					drawContext, this, p0Dcs, 0.5 * config.NodeSize);
				drawableInstance.Draw(
					drawContext, pointSelectionDrawer, false);
			}
			else
			{
				// The corners are normalised so a drag in any direction works: p0 (10,5) and p1
				// (2,8) give a rectangle from (2,5) to (10,8).
				Rectangle2D rect = new Rectangle2D(
					new Point2D(System.Math.Min(p0Dcs.X, p1Dcs.X), System.Math.Min(p0Dcs.Y, p1Dcs.Y)),
					new Point2D(System.Math.Max(p0Dcs.X, p1Dcs.X), System.Math.Max(p0Dcs.Y, p1Dcs.Y)));
				RectangleSelectionDrawer rectangleSelectionDrawer = new RectangleSelectionDrawer(
					drawContext, this, rect);
				drawableInstance.Draw(drawContext, rectangleSelectionDrawer, false);
			}
			config.ApplyLineType = oldApplyLineType;
		}

		/// <summary>
		/// Both lists are cleared together so that they stay parallel.
		/// </summary>
		private void ResetSelectionData()
		{
			selectedInstances.Clear();
			selected.Clear();
		}

		/// <summary>
		/// Per-entity bookkeeping shared by both drawers: it keeps a stack of states for nested
		/// entities, decides hits at EndEntity, and edits the owner's lists.
		/// </summary>
		internal class SelectionDrawBase
		{
			public SelectionDrawBase(DrawableDrawContext drawContext, EntitySelection entitySelection)
			{
				this.drawContext = drawContext;
				this.owner = entitySelection;
			}

			/// <summary>
			/// Creates a fresh state whose RenderedEntityInfo captures the current OcsToDcs and
			/// links to the enclosing entity's info (null at the top level). When clearing, the
			/// flag is dropped so only new hits survive; otherwise an entity that is already
			/// flagged goes straight back into the rebuilt lists.
			/// </summary>
			public void BeginEntity(IEntityDrawableInstance entityDrawableInstance)
			{
				EntitySelectionState parent = currentState;
				currentState = new EntitySelectionState(entityDrawableInstance)
				{
					Info = new RenderedEntityInfo(
					entityDrawableInstance.EntityDrawable.Entity,
					drawContext.CurrentCoordSystem.OcsToDcs,
					parent == null ? null : parent.Info) };
				if (owner.clearCurrentSelection)
				{
					entityDrawableInstance.IsSelected = false;
				}
				else if (entityDrawableInstance.IsSelected)
				{
					Select(currentState);
				}
				// The parent state is pushed, not the new one, so EndEntity can restore it. Begin
				// and End calls must pair up, or currentState points at the wrong entity.
				stateStack.Push(parent);
			}

			/// <summary>
			/// A hit on a nested entity marks only that entity; the parent is judged on its own
			/// geometry.
			/// </summary>
			public void EndEntity()
			{
				if (currentState.IsHit)
				{
					ApplySelectionOperation(currentState);
				}
				currentState = stateStack.Pop();
			}

			public void BeginText()
			{ }

			public void EndText()
			{ }

			/// <summary>
			/// Builds new polygons with every vertex mapped by matrix, leaving the input list
			/// unchanged.
			/// </summary>
			protected static void TransformPolygons(
				IList<Polygon2D> polys, Matrix4D matrix, out IList<Polygon2D> newPolys)
			{
				newPolys = new List<Polygon2D>(polys.Count);
				foreach (Polygon2D p in polys)
				{
					Point2D[] newPoints = new Point2D[p.Count];
					for (int i = 0; i < p.Count; i++)
					{
						newPoints[i] = matrix.Transform(p[i]);
					}
					newPolys.Add(new Polygon2D(newPoints));
				}
			}

			/// <summary>
			/// A plain set only keeps entities that are already selected or that were just hit; it
			/// never selects anything by itself. A toggle can turn a hit entity off, and then it is
			/// taken out of the lists.
			/// </summary>
			protected void ApplySelectionOperation(EntitySelectionState entityData)
			{
				// The old flag decides the list change: a flag that turns on adds the entity, a
				// flag that turns off removes it, and an unchanged flag leaves the lists alone.
				bool wasSelected = entityData.Drawable.IsSelected;
				switch (owner.selectionUpdateOperation)
				{
					case SelectionUpdateOperation.Add:
						entityData.Drawable.IsSelected = true;
						break;
					case SelectionUpdateOperation.Toggle:
						entityData.Drawable.IsSelected = !entityData.Drawable.IsSelected;
						break;
				}
				if (entityData.Drawable.IsSelected && !wasSelected)
				{
					Select(entityData);
				}
				else if (!entityData.Drawable.IsSelected && wasSelected)
				{
					// Remove takes out the first equal entry, so the two lists stay in step as
					// long as each entity was added only once.
					owner.selected.Remove(entityData.Info);
					owner.selectedInstances.Remove(entityData.Drawable);
				}
			}

			/// <summary>
			/// Adds the entity to both lists and marks it as selected.
			/// </summary>
			private void Select(EntitySelectionState entityData)
			{
				// Both lists are always appended together, so their indices match.
				owner.selected.Add(entityData.Info);
				owner.selectedInstances.Add(entityData.Drawable);
				entityData.Drawable.IsSelected = true;
			}

			protected EntitySelectionState currentState;
			protected DrawableDrawContext drawContext;
			protected EntitySelection owner;
			protected Stack<EntitySelectionState> stateStack = new Stack<EntitySelectionState>();
		}

		/// <summary>
		/// Point pick: an entity is hit if any drawn dot, or the closest point on any drawn
		/// segment, lies within selectionEpsilon of the pick point on both axes.
		/// </summary>
		internal class PointSelectionDrawer : SelectionDrawBase, IDrawer2D
		{
			public PointSelectionDrawer(
				DrawableDrawContext drawContext, EntitySelection entitySelection,
				Point2D point, double selectionEpsilon)
				: base(drawContext, entitySelection)
			{
				this.point = point;
				this.selectionEpsilon = selectionEpsilon;
				// This square of side 2 * selectionEpsilon around the pick is used for polylines
				// that have a single vertex.
				entityBounds = new Rectangle2D(
					point.X - selectionEpsilon, point.Y - selectionEpsilon,
					point.X + selectionEpsilon, point.Y + selectionEpsilon);
			}

			/// <summary>
			/// Style calls are ignored, because only geometry matters for hit testing.
			/// </summary>
			public void SetColor(ArgbColor color)
			{ }

			public void SetLineWeight(short lineWeight)
			{ }

			public void Set(ArgbColor color, short lineWeight)
			{ }

			public void DrawDotWithoutLineWeight(Point2D p)
			{
				if (!currentState.IsHit && IsInside(p))
				{
					currentState.IsHit = true;
				}
			}

			public void DrawDot(Point2D p)
			{
				if (!currentState.IsHit && IsInside(p))
				{
					currentState.IsHit = true;
				}
			}

			/// <summary>
			/// Each drawing method returns early once the current entity is hit, since further
			/// tests cannot change the result.
			/// </summary>
			public void DrawLine(Point2D p0, Point2D p1)
			{
				if (currentState.IsHit)
				{
					return;
				}
				Segment2D segment = new Segment2D(p0, p1);
				// The segment's closest point to the pick is what gets tested, so a click near the
				// middle of a long line still hits it.
				Point2D nearest = segment.GetClosestPoint(point);
				if (IsInside(nearest))
				{
					currentState.IsHit = true;
				}
			}

			public void DrawLines(IList<Point2D> points, bool closed)
			{
				if (currentState.IsHit)
				{
					return;
				}
				ProcessLines(points, closed);
			}

			public void FillLines(IList<Point2D> points)
			{
				if (currentState.IsHit)
				{
					return;
				}
				ProcessLines(points, true);
			}

			public void FillPath(IList<IList<Point2D>> objects, FillMode fillMode)
			{
				if (currentState.IsHit)
				{
					return;
				}
				foreach (IList<Point2D> list in objects)
				{
					ProcessLines(list, true);
					if (currentState.IsHit)
					{
						break;
					}
				}
			}

			public void DrawFlatBezierPath(IShape4D path, Matrix4D matrix)
			{
				if (currentState.IsHit)
				{
					return;
				}
				Polyline2DCollection dcs = ShapeTool.GetFlattened(
					path.ToShape2D(matrix), drawContext.Config.ShapeFlattenEpsilon);
				ProcessFlattened(dcs);
			}

			/// <summary>
			/// A clip boundary is tested by its outline edges only, so a click deep inside a
			/// clipped image but away from its edges is not a hit.
			/// </summary>
			public void DrawImage(
				DxfRasterImage image, IList<Polygon2D> clipBoundary, Matrix4D matrix)
			{
				if (currentState.IsHit || image.ImageDef == null)
				{
					return;
				}
				IBitmap bitmap = owner.GetBitmap(image.ImageDef);
				if (bitmap == null)
				{
					return;
				}
				IList<Polygon2D> newBoundary = null;
				if (clipBoundary != null && clipBoundary.Count > 0)
				{
					TransformPolygons(clipBoundary, matrix, out newBoundary);
					ProcessPolygon(newBoundary);
				}
				else
				{
					// Simplest thing to do is probably to just check overlap with whole image extents.
					Point2D[] pntExtents = new Point2D[4];
					// The corners are in pixel units: a 640×480 bitmap gives (0,0), (640,0),
					// (640,480) and (0,480), mapped by matrix and tested as a closed outline.
					pntExtents[0] = matrix.Transform(new Point2D(0, 0));
					pntExtents[1] = matrix.Transform(new Point2D(bitmap.Width, 0));
					pntExtents[2] = matrix.Transform(new Point2D(bitmap.Width, bitmap.Height));
					pntExtents[3] = matrix.Transform(new Point2D(0, bitmap.Height));
					ProcessLines(pntExtents, true);
				}
			}

			/// <summary>
			/// Works like DrawImage, but the size comes from imageSize and there is no bitmap
			/// lookup.
			/// </summary>
			public void DrawScalableImage(IBitmapProvider bitmapProvider, Size2D imageSize, IList<Polygon2D> clipBoundary, Matrix4D matrix)
			{
				if (currentState.IsHit || bitmapProvider == null)
				{
					return;
				}
				IList<Polygon2D> newBoundary = null;
				if (clipBoundary != null)
				{
					TransformPolygons(clipBoundary, matrix, out newBoundary);
					ProcessPolygon(newBoundary);
				}
				else
				{
					// Simplest thing to do is probably to just check overlap with whole image extents.
					Point2D[] pntExtents = new Point2D[4];
					pntExtents[0] = matrix.Transform(new Point2D(0, 0));
					pntExtents[1] = matrix.Transform(new Point2D(imageSize.X, 0));
					pntExtents[2] = matrix.Transform(new Point2D(imageSize.X, imageSize.Y));
					pntExtents[3] = matrix.Transform(new Point2D(0, imageSize.Y));
					ProcessLines(pntExtents, true);
				}
			}

			/// <summary>
			/// This is a square test, not a circle: with a pick at (100,100) and epsilon 2, the
			/// point (102,102) counts as inside.
			/// </summary>
			private bool IsInside(Point2D p)
			{
				return
					System.Math.Abs(p.X - point.X) <= selectionEpsilon &&
					System.Math.Abs(p.Y - point.Y) <= selectionEpsilon;
			}

			/// <summary>
			/// Closed lists start from the last vertex so the closing edge is tested too; for A, B,
			/// C the edges are CA, AB and BC. Open lists test only consecutive pairs. A single
			/// vertex is tested against entityBounds, and an empty list is never a hit.
			/// </summary>
			private bool ProcessPoints(IList<Point2D> points, bool closed)
			{
				bool isInside = false;
				if (points.Count > 0)
				{
					if (points.Count > 1)
					{
						if (closed)
						{
							Point2D previous = points[points.Count - 1];
							for (int i = 0; i < points.Count; i++)
							{
								Point2D p = points[i];
								Segment2D segment = new Segment2D(previous, p);
								Point2D nearest = segment.GetClosestPoint(point);
								if (IsInside(nearest))
								{
									isInside = true;
									break;
								}
								previous = p;
							}
						}
						else
						{
							Point2D previous = points[0];
							for (int i = 1; i < points.Count; i++)
							{
								Point2D p = points[i];
								Segment2D segment = new Segment2D(previous, p);
								Point2D nearest = segment.GetClosestPoint(point);
								if (IsInside(nearest))
								{
									isInside = true;
									break;
								}
								previous = p;
							}
						}
					}
					else
					{
						if (entityBounds.IsInside(points[0]))
						{
							isInside = true;
						}
					}
				}
				return isInside;
			}

			private void ProcessLines(IList<Point2D> points, bool closed)
			{
				if (ProcessPoints(points, closed))
				{
					currentState.IsHit = true;
				}
			}

			/// <summary>
			/// Stops at the first polyline that hits. Each polyline's own Closed flag decides
			/// whether its closing edge is tested.
			/// </summary>
			private void ProcessFlattened(Polyline2DCollection polylines)
			{
				bool isInside = false;
				foreach (Polyline2D polyline in polylines)
				{
					isInside = ProcessPoints(polyline, polyline.Closed);
					if (isInside)
					{
						break;
					}
				}
				if (isInside)
				{
					currentState.IsHit = true;
				}
			}

			private void ProcessPolygon(IList<Polygon2D> polygon)
			{
				bool isInside = false;
				foreach (Polygon2D rawPath in polygon)
				{
					isInside = ProcessPoints(rawPath, true);
					if (isInside)
					{
						break;
					}
				}
				if (isInside)
				{
					currentState.IsHit = true;
				}
			}

			private readonly Rectangle2D entityBounds;
			private readonly Point2D point;
			private readonly double selectionEpsilon;
		}

		/// <summary>
		/// Rectangle pick: hits are decided by vertices lying inside rect. A single line needs both
		/// ends inside, while polylines, fills, paths and images need only one vertex inside.
		/// </summary>
		internal class RectangleSelectionDrawer : SelectionDrawBase, IDrawer2D
		{
			public RectangleSelectionDrawer(
				DrawableDrawContext drawContext, EntitySelection entitySelection, Rectangle2D rect)
				: base(drawContext, entitySelection)
			{
				this.rect = rect;
			}

			public void SetColor(ArgbColor color)
			{ }

			public void SetLineWeight(short lineWeight)
			{ }

			public void Set(ArgbColor color, short lineWeight)
			{ }

			public void DrawDotWithoutLineWeight(Point2D p)
			{
				if (!currentState.IsHit && rect.IsInside(p))
				{
					currentState.IsHit = true;
				}
			}

			public void DrawDot(Point2D p)
			{
				if (!currentState.IsHit && rect.IsInside(p))
				{
					currentState.IsHit = true;
				}
			}

			public void DrawLine(Point2D p0, Point2D p1)
			{
				if (currentState.IsHit)
				{
					return;
				}
				Segment2D segment = new Segment2D(p0, p1);
				// Both ends must lie in rect: a rectangle from (5,-1) to (10,1) does not hit a
				// line from (0,0) to (20,0).
				if (rect.IsInside(segment.Start) && rect.IsInside(segment.End))
				{
					currentState.IsHit = true;
				}
			}

			/// <summary>
			/// closed is not used here, because only vertices are tested.
			/// </summary>
			public void DrawLines(IList<Point2D> points, bool closed)
			{
				if (!currentState.IsHit)
				{
					ProcessPoints(points);
				}
			}

			public void FillLines(IList<Point2D> points)
			{
				if (!currentState.IsHit)
				{
					ProcessPoints(points);
				}
			}

			public void FillPath(IList<IList<Point2D>> objects, FillMode fillMode)
			{
				if (currentState.IsHit)
				{
					return;
				}
				foreach (IList<Point2D> list in objects)
				{
					ProcessPoints(list);
					if (currentState.IsHit)
					{
						break;
					}
				}
			}

			public void DrawFlatBezierPath(IShape4D path, Matrix4D matrix)
			{
				if (currentState.IsHit)
				{
					return;
				}
				Polyline2DCollection dcs = ShapeTool.GetFlattened(
					path.ToShape2D(matrix), drawContext.Config.ShapeFlattenEpsilon);
				ProcessFlattened(dcs);
			}

			public void DrawImage(
				DxfRasterImage image, IList<Polygon2D> clipBoundary, Matrix4D matrix)
			{
				if (currentState.IsHit || image.ImageDef == null)
				{
					return;
				}
				IBitmap bitmap = owner.GetBitmap(image.ImageDef);
				if (bitmap == null)
				{
					return;
				}
				IList<Polygon2D> newBoundary = null;
				if (clipBoundary != null && clipBoundary.Count > 0)
				{
					TransformPolygons(clipBoundary, matrix, out newBoundary);
					ProcessPolygon(newBoundary);
				}
				else
				{
					// Simplest thing to do is probably to just check overlap with whole image extents.
					Point2D[] pntExtents = new Point2D[4];
					pntExtents[0] = matrix.Transform(new Point2D(0, 0));
					pntExtents[1] = matrix.Transform(new Point2D(bitmap.Width, 0));
					pntExtents[2] = matrix.Transform(new Point2D(bitmap.Width, bitmap.Height));
					pntExtents[3] = matrix.Transform(new Point2D(0, bitmap.Height));
					// Only the four corners are tested, so the image is hit when one of its
					// corners lies in rect.
					ProcessPoints(pntExtents);
				}
			}

			public void DrawScalableImage(IBitmapProvider bitmapProvider, Size2D imageSize, IList<Polygon2D> clipBoundary, Matrix4D matrix)
			{
				if (currentState.IsHit || bitmapProvider == null)
				{
					return;
				}
				IList<Polygon2D> newBoundary = null;
				if (clipBoundary != null)
				{
					TransformPolygons(clipBoundary, matrix, out newBoundary);
					ProcessPolygon(newBoundary);
				}
				else
				{
					// Simplest thing to do is probably to just check overlap with whole image extents.
					Point2D[] pntExtents = new Point2D[4];
					pntExtents[0] = matrix.Transform(new Point2D(0, 0));
					pntExtents[1] = matrix.Transform(new Point2D(imageSize.X, 0));
					pntExtents[2] = matrix.Transform(new Point2D(imageSize.X, imageSize.Y));
					pntExtents[3] = matrix.Transform(new Point2D(0, imageSize.Y));
					ProcessPoints(pntExtents);
				}
			}

			/// <summary>
			/// Returns true at the first vertex inside rect, and false for an empty list.
			/// </summary>
			private bool AnyPointInside(IList<Point2D> points)
			{
				bool isInside = false;
				if (points.Count > 0)
				{
					for (int i = 0; i < points.Count; i++)
					{
						Point2D p = points[i];
						if (rect.IsInside(p))
						{
							isInside = true;
							break;
						}
					}
				}
				return isInside;
			}

			private void ProcessPoints(IList<Point2D> points)
			{
				if (AnyPointInside(points))
				{
					currentState.IsHit = true;
				}
			}

			private void ProcessFlattened(Polyline2DCollection polylines)
			{
				bool isInside = false;
				foreach (Polyline2D polyline in polylines)
				{
					isInside = AnyPointInside(polyline);
					if (isInside)
					{
						break;
					}
				}
				if (isInside)
				{
					currentState.IsHit = true;
				}
			}

			private void ProcessPolygon(IList<Polygon2D> polygon)
			{
				bool isInside = false;
				foreach (Polygon2D rawPath in polygon)
				{
					isInside = AnyPointInside(rawPath);
					if (isInside)
					{
						break;
					}
				}
				if (isInside)
				{
					currentState.IsHit = true;
				}
			}

			private readonly Rectangle2D rect;
		}

		/// <summary>
		/// Per-entity data for one pass: the instance, its RenderedEntityInfo, and whether any of
		/// its geometry was hit.
		/// </summary>
		internal class EntitySelectionState
		{
			public EntitySelectionState(IEntityDrawableInstance drawable)
			{
				this.Drawable = drawable;
			}

			public IEntityDrawableInstance Drawable
			{
				get { return drawable; }
				set { drawable = value; }
			}

			public RenderedEntityInfo Info
			{
				get { return info; }
				set { info = value; }
			}

			public bool IsHit
			{
				get { return isHit; }
				set { isHit = value; }
			}

			private IEntityDrawableInstance drawable;
			private RenderedEntityInfo info;
			private bool isHit;
		}

		private IDrawableInstance drawableInstance;

		/// <summary>
		/// selected and selectedInstances are parallel lists: entry i of each refers to the same
		/// entity.
		/// </summary>
		private readonly List<RenderedEntityInfo> selected = new List<RenderedEntityInfo>();
		private readonly List<IEntityDrawableInstance> selectedInstances
			= new List<IEntityDrawableInstance>();
		private readonly DrawableDrawContext drawContext;
		private readonly GraphicsConfig config;

		/// <summary>
		/// Set by UpdateSelection and read by the drawers during the same pass.
		/// </summary>
		private bool clearCurrentSelection;
		private SelectionUpdateOperation selectionUpdateOperation;

		/// <summary>
		/// Default bitmap source, which can be replaced through GetBitmap.
		/// </summary>
		private Func<DxfImageDef, IBitmap> getBitmap = imageDef => imageDef.Bitmap;
	}
}
