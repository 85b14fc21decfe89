/*
 * Draws a 2D polyline that has start and end widths and a constant elevation by handing each call
 * to one of two child drawables, both built on first use. The context's DrawContinuousLineType
 * flag picks the child: a filled outline path of the wide polyline, or a VariableWidthPolyline.
 * Every public operation pushes the stored model transform as a pre-transform, makes sure the
 * child for the current mode exists, forwards to it and restores the transforms. Setting the
 * properties does not clear the cached children, so a child that is already built keeps the
 * geometry it was built from.
 */
using System;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Drawing.Wireframe
{
	/// <summary>
	/// A drawable for a polyline 2D with a constant elevation transformed in OCS.
	/// </summary>
	internal class LinetypeDrawable : IDrawable, IDrawableWithOptionalBounds, GroupDrawable, IDrawableFactory
	{
		private LinetypeDrawable()
		{
		}

		/// <summary>
		/// Only stores the inputs; neither child drawable is built until a draw, clip or bounds
		/// call needs it.
		/// </summary>
		public LinetypeDrawable(IVertex2DCollection vertices, bool closed,
			double startWidth, double endWidth, double elevation,
			Matrix4D modelTransform)
		{
			this.vertices = vertices;
			this.closed = closed;
			this.startWidth = startWidth;
			this.endWidth = endWidth;
			this.elevation = elevation;
			transform = modelTransform;
		}

		/// <summary>
		/// The vertices.
		/// </summary>
		public IVertex2DCollection Vertices { get { return vertices; } set { vertices = value; } }

		/// <summary>
		/// Whether the polyline is closed.
		/// </summary>
		public bool IsClosed { get { return closed; } set { closed = value; } }

		/// <summary>
		/// The start width to use for line segments.
		/// </summary>
		public double StartWidth { get { return startWidth; } set { startWidth = value; } }

		/// <summary>
		/// The end width to use for line segments.
		/// </summary>
		public double EndWidth { get { return endWidth; } set { endWidth = value; } }

		/// <summary>
		/// The elevation.
		/// </summary>
		public double Elevation { get { return elevation; } set { elevation = value; } }

		/// <summary>
		/// The model transform for the 2D polyline entity.
		/// </summary>
		public Matrix4D Transform { get { return transform; } set { transform = value; } }

		public int CsDepthOffset { get { return 0; } }

		/// <summary>
		/// The transform is pushed before forwarding so the child works under the polyline's model
		/// transform, and RestoreTransforms pops it afterwards; the push and the restore must stay
		/// paired.
		/// </summary>
		public void Draw(DrawableDrawContext context, IDrawer2D drawer)
		{
			context.SetPreTransform(transform, false);
			EnsureDrawable(context);

			IDrawable activeDrawable = GetActiveDrawable(context);

			activeDrawable.Draw(context, drawer);
			context.RestoreTransforms();
		}

		private IDrawable GetActiveDrawable(DrawableDrawContext context)
		{
			// The flag is read on every call, so the same instance can switch between the outline
			// child and the pattern child from one call to the next. Each child is built once, the
			// first time its mode is needed.
			return context.DrawContinuousLineType ? outlineDrawable : patternDrawable;
		}

		private void EnsureDrawable(DrawableDrawContext context)
		{
			if (UsesContinuousLineType(context))
				EnsureOutline(context);
			else
				EnsurePatternDrawable();
		}

		private static bool UsesContinuousLineType(DrawableDrawContext context)
		{
			return context.DrawContinuousLineType;
		}

		/// <summary>
		/// With no clipper in the context state, the whole polyline counts as inside and is
		/// returned unchanged, without building any child.
		/// </summary>
		public InsideTestResult Clip(DrawableDrawContext context, out IDrawable result)
		{
			if (context.ContextState?.Clipper == null)
			{
				result = this;
				return InsideTestResult.Inside;
			}
			else
			{
				context.SetPreTransform(transform, false);
				EnsureDrawable(context);

				IDrawable clippedDrawable;
				InsideTestResult testResult = GetActiveDrawable(context).Clip(context, out clippedDrawable);
				switch (testResult)
				{
					case InsideTestResult.Inside:
					result = this;
					break;
					case
						InsideTestResult.Outside:
					result = EmptyDrawable.Empty;
					break;
					default:
					// A partly clipped result is a new LinetypeDrawable with the same settings,
					// and only the cache for the current mode holds the clipped child. Its other
					// cache is empty and would be built from the full vertices if the other mode
					// were used later.
					var clippedPolyline = new LinetypeDrawable(vertices, closed, startWidth, endWidth, elevation, transform);
					result = clippedPolyline;
					if (UsesContinuousLineType(context))
						clippedPolyline.outlineDrawable = clippedDrawable;
					else
						clippedPolyline.patternDrawable = clippedDrawable;
					break;
				}

				context.RestoreTransforms();
				return testResult;
			}
		}

		private void EnsureOutline(DrawableDrawContext context)
		{
			// The outline is a path around the widened polyline. An empty path maps to the shared
			// EmptyDrawable, which leaves the field non-null so the path is not built again.
			if (outlineDrawable == null)
			{
				// We need to construct the outline path around this polyline.
				var outliner = new WidePolylineBuilder.WidePolylinePathWriter();
				Path4D outlinePath = outliner.CreatePath(vertices, closed, startWidth,
					endWidth, true);
				if (outlinePath.SegmentTypes.Length == 0)
				{
					outlineDrawable = EmptyDrawable.Empty;
				}
				else
				{
					// A zero elevation gives a flat filled path. Any other value extrudes the path
					// along Z by the elevation; for example, an elevation of 5 gives the extrusion
					// vector (0, 0, 5).
					if (elevation == 0)
					{
						outlineDrawable = new PathShape(outlinePath, false, true,
							true, FillMode.Alternate){AbsoluteFlatten = true};
					}
					else
					{
						outlineDrawable = new PathShape.ExtrudedPathShape(outlinePath, false, true,
							true, FillMode.Alternate){ExtrusionVector = elevation * Vector3D.ZAxis, AbsoluteFlatten = true};
					}
				}
			}
		}

		private void EnsurePatternDrawable()
		{
			if (patternDrawable == null)
			{
				patternDrawable = new VariableWidthPolyline(this);
			}
		}

		/// <summary>
		/// The bounds and the isFinal flag both come from the active child, computed under the
		/// polyline's transform.
		/// </summary>
		public IBounds3D GetBounds(DrawableDrawContext context, out bool isFinal)
		{
			context.SetPreTransform(transform, false);
			EnsureDrawable(context);

			IBounds3D bounds = GetActiveDrawable(context)
				.GetBounds(context, out isFinal);
			context.RestoreTransforms();
			return bounds;
		}

		public void GetWorldBounds(DrawableDrawContext context, Bounds3D bounds, bool includeAll)
		{
			context.SetPreTransform(Transform, false);
			EnsureDrawable(context);
			GetActiveDrawable(context)
				.GetWorldBounds(context, bounds, includeAll);
			context.RestoreTransforms();
		}

		public IDrawable BoundsDrawable { get { return this; } }
		/// <summary>
		/// Bounds is always null and ClipTest throws NotSupportedException, so callers must get
		/// bounds through GetBounds or GetWorldBounds.
		/// </summary>
		public IBounds3D Bounds { get { return null; } }

		public bool ClipTest(DrawableDrawContext context,
			ref bool result)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Pairs this drawable with the active child's instance in a GroupInstance, so the active
		/// child must implement IDrawableFactory. No transform is pushed here; the GroupDrawable
		/// methods below push it when the instance computes bounds, draws or collects corners.
		/// </summary>
		IDrawableInstance IDrawableFactory.CreateInstance(DrawableDrawContext context)
		{
			EnsureDrawable(context);

			IDrawable activeDrawable = GetActiveDrawable(context);

			return new EmptyDrawableInstance.GroupInstance(this, ((IDrawableFactory)activeDrawable).CreateInstance(context));
		}

		void GroupDrawable.ApplyBounds(DrawableDrawContext context, IDrawableInstance instance)
		{
			context.SetPreTransform(transform, false);
			instance.CalculateBounds(context);
			context.RestoreTransforms();
		}

		void GroupDrawable.Draw(DrawableDrawContext context, IDrawer2D drawer, bool withClip,
			IDrawableInstance instance)
		{
			context.SetPreTransform(transform, false);
			instance.Draw(context, drawer, withClip);
			context.RestoreTransforms();
		}

		void GroupDrawable.CollectCorners(CoordSystemContext context,
			Action<Point3D> cornerHandler, IDrawableInstance instance)
		{
			// This overload returns a state object, and restoring from that state takes the place
			// of the RestoreTransforms call used elsewhere.
			CoordSystemContext.State state = context.SetPreTransform(transform, false);
			instance.CollectBoundsCorners(context, cornerHandler);
			state.RestoreState(context);
		}

		private IVertex2DCollection vertices;
		private bool closed;
		private double startWidth;
		private double endWidth;
		private double elevation;
		private Matrix4D transform;

		private IDrawable patternDrawable;

		private IDrawable outlineDrawable;
	}
}
