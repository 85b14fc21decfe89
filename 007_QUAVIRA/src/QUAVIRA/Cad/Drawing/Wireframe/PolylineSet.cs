/*
 * Collects 3D polylines produced by flattening shapes, turns them into drawables and clips them
 * against a 3D clipper. It also holds three small drawable wrappers used by the wireframe drawing.
 * CreateFromShape flattens a fillable shape into a PolylineSet, ClipPolylines and
 * ClipOffsetPolylines cut a set and pass the result to a callback, and ToDrawable builds either a
 * polygon set or a list of line drawables. Each wrapper changes one piece of context state around
 * its child and then forwards. ContinuousLineDrawable swaps in the model's continuous line type,
 * TextChunkDrawable draws text natively or as prebuilt geometry, and TransformedDrawable pushes a
 * matrix.
 */
using System;
using System.Collections.Generic;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.Model.Tables;

namespace QUAVIRA.Cad.Drawing.Wireframe
{
	/// <summary>
	/// A collection of lines to be drawn with some fill mode.
	/// </summary>
	internal class PolylineSet
	{
		private List<QUAVIRA.Math.Geometry.Polyline3D> polylines = new List<QUAVIRA.Math.Geometry.Polyline3D>();
		private bool isFilled;
		private QUAVIRA.Math.Geometry.FillMode fillMode;
		/// <summary>
		/// Returns the live list, so callers add polylines to the set directly.
		/// </summary>
		public List<QUAVIRA.Math.Geometry.Polyline3D> Polylines { get { return polylines; } }
		public bool IsFilled { get { return isFilled; } set { isFilled = value; } }
		public QUAVIRA.Math.Geometry.FillMode FillMode { get { return fillMode; } set { fillMode = value; } }

		/// <summary>
		/// A filled set becomes one PolygonSetDrawable that holds every polyline as a contour and
		/// uses the set's fill mode. An unfilled set becomes a DrawableList with one drawable per
		/// polyline. Both use the given depth offset.
		/// </summary>
		internal IDrawable ToDrawable(int depthOffset)
		{
			IDrawable result;
			if (isFilled)
			{
				PolygonSetDrawable polygonSet = new PolygonSetDrawable(depthOffset){Closed = isFilled, FillMode = fillMode};
				result = polygonSet;
				foreach (QUAVIRA.Math.Geometry.Polyline3D polyline in polylines)
				{
					polygonSet.Contours.Add(polyline);
				}
			}
			else
			{
				DrawableList list = new DrawableList(depthOffset);
				foreach (QUAVIRA.Math.Geometry.Polyline3D polyline in polylines)
				{
					GeometryDrawable.AddDrawable(list, depthOffset, polyline);
				}
				result = list;
			}
			return result;
		}

		/// <summary>
		/// The fill mode is taken only from a GeneralShape2D; any other shape leaves the default
		/// value. Render4D flattens the shape with the configured relative epsilon and reports
		/// through three callbacks: the first begins a polyline, the second closes and stores it,
		/// and the third appends a vertex. The close and vertex callbacks use currentPolyline
		/// without a null check, so they rely on a begin callback having come first.
		/// </summary>
		public static PolylineSet CreateFromShape(DrawableDrawContext context, QUAVIRA.Math.Geometry.FillableShape2D shape,
			QUAVIRA.Math.Matrix4D transform)
		{
			QUAVIRA.Math.Geometry.Polyline3D currentPolyline = null;
			PolylineSet owner = new PolylineSet();
			QUAVIRA.Math.Geometry.GeneralShape2D generalShape = shape.Shape as QUAVIRA.Math.Geometry.GeneralShape2D;
			if (generalShape != null)
			{
				owner.fillMode = generalShape.FillMode;
			}

			if (shape.Filled)
			{
				owner.IsFilled = true;
				QUAVIRA.Math.Geometry.ShapeTool.Render4D(transform, shape.Shape, context.Config.RelativeShapeFlattenEpsilon,
					true,
					() =>
					{
						// When a new polyline begins, any earlier one that was never closed is
						// stored as an open polyline if it has vertices.
						if (currentPolyline != null)
						{
							if (currentPolyline.Count > 0)
							{
								owner.Polylines.Add(currentPolyline);
							}
							currentPolyline = null;
						}
						currentPolyline = new QUAVIRA.Math.Geometry.Polyline3D();
					},
					() =>
					{
						// In the filled branch a closed polyline is stored even when it has no
						// vertices. The unfilled branch below drops empty ones.
						currentPolyline.Closed = true;
						owner.Polylines.Add(currentPolyline);
						currentPolyline = null;
					},
					(QUAVIRA.Math.Vector4D vertex) => { currentPolyline.Add((QUAVIRA.Math.Point3D)vertex); },
					context.pointBuffer2D);
				// A polyline still open when flattening ends is kept, as an open polyline, if it
				// has vertices. For example, a closed square followed by an unclosed run of points
				// yields two polylines, and the second is not closed.
				if (currentPolyline != null && currentPolyline.Count > 0)
				{
					owner.Polylines.Add(currentPolyline);
				}
			}
			else
			{
				QUAVIRA.Math.Geometry.ShapeTool.Render4D(transform, shape.Shape, context.Config.RelativeShapeFlattenEpsilon,
					true,
					() =>
					{
						if (currentPolyline != null && currentPolyline.Count > 0)
						{
							owner.Polylines.Add(currentPolyline);
						}
						currentPolyline = new QUAVIRA.Math.Geometry.Polyline3D();
					},
					() =>
					{
						// Only polylines that have vertices are marked closed and stored here; an
						// empty one is dropped.
						if (currentPolyline.Count > 0)
						{
							currentPolyline.Closed = true;
							owner.Polylines.Add(currentPolyline);
						}
						currentPolyline = null;
					},
					(QUAVIRA.Math.Vector4D vertex) => { currentPolyline.Add((QUAVIRA.Math.Point3D)vertex); },
					context.pointBuffer2D);
				if (currentPolyline != null && currentPolyline.Count > 0)
				{
					owner.Polylines.Add(currentPolyline);
				}
			}
			return owner;
		}

		/// <summary>
		/// In a filled set, closed polylines are clipped as polygons so that each piece stays a
		/// closed area, and open ones are clipped as lines. In an unfilled set, every polyline is
		/// clipped as a line. allInside and allOutside are only ever cleared, so the caller starts
		/// both at true and can carry them across several sets.
		/// </summary>
		internal void ClipPolylines(QUAVIRA.Math.Geometry.IClipper3D clipper, Action<PolylineSet> resultHandler,
			ref bool allInside, ref bool allOutside)
		{
			// The clipped set copies IsFilled and FillMode.
			PolylineSet clippedSet = new PolylineSet(){IsFilled = IsFilled, FillMode = FillMode};
			bool clipped = false;
			if (IsFilled)
			{
				foreach (QUAVIRA.Math.Geometry.Polyline3D polyline in polylines)
				{
					if (polyline.Closed)
					{
						ClipClosedPolyline(clipper, clippedSet, polyline, ref clipped, ref allInside, ref allOutside);
					}
					else
					{
						ClipPolyline(clipper, clippedSet, polyline, ref clipped, ref allInside, ref allOutside);
					}
				}
			}
			else
			{
				foreach (QUAVIRA.Math.Geometry.Polyline3D polyline in polylines)
				{
					ClipPolyline(clipper, clippedSet, polyline, ref clipped, ref allInside, ref allOutside);
				}
			}
			// If nothing was cut, the original set itself goes to the handler. If clipping
			// happened and nothing survived, the handler is not called.
			if (clipped)
			{
				if (clippedSet.polylines.Count > 0)
				{
					resultHandler(clippedSet);
				}
			}
			else
			{
				resultHandler(this);
			}
		}

		/// <summary>
		/// Clips the set as if it were extruded by offset: each polyline is clipped along with a
		/// copy moved by offset and one connecting segment per vertex. For example, a closed
		/// triangle with offset (0, 0, 2) yields the triangle, its copy raised by 2, and three
		/// vertical segments. Unlike ClipPolylines, the handler always receives a new set, and only
		/// when that set has at least one polyline.
		/// </summary>
		internal void ClipOffsetPolylines(QUAVIRA.Math.Geometry.IClipper3D clipper, QUAVIRA.Math.Vector3D offset,
			Action<PolylineSet> resultHandler, ref bool allInside, ref bool allOutside)
		{
			PolylineSet clippedSet = new PolylineSet(){IsFilled = IsFilled, FillMode = FillMode};
			bool clipped = false;
			if (IsFilled)
			{
				foreach (QUAVIRA.Math.Geometry.Polyline3D polyline in polylines)
				{
					QUAVIRA.Math.Geometry.Polyline3D offsetPolyline = CreateOffsetPolyline(clipper, polyline, offset, clippedSet, ref clipped, ref allInside, ref allOutside);
					if (polyline.Closed)
					{
						ClipClosedPolyline(clipper, clippedSet, polyline, ref clipped, ref allInside, ref allOutside);
						ClipClosedPolyline(clipper, clippedSet, offsetPolyline, ref clipped, ref allInside, ref allOutside);
					}
					else
					{
						ClipPolyline(clipper, clippedSet, polyline, ref clipped, ref allInside, ref allOutside);
						ClipPolyline(clipper, clippedSet, offsetPolyline, ref clipped, ref allInside, ref allOutside);
					}
				}
			}
			else
			{
				foreach (QUAVIRA.Math.Geometry.Polyline3D polyline in polylines)
				{
					QUAVIRA.Math.Geometry.Polyline3D offsetPolyline = CreateOffsetPolyline(clipper, polyline, offset, clippedSet, ref clipped, ref allInside, ref allOutside);
					ClipPolyline(clipper, clippedSet, polyline, ref clipped, ref allInside, ref allOutside);
					ClipPolyline(clipper, clippedSet, offsetPolyline, ref clipped, ref allInside, ref allOutside);
				}
			}
			if (clippedSet.polylines.Count > 0)
			{
				resultHandler(clippedSet);
			}
		}

		/// <summary>
		/// Builds the moved copy with the same vertex count and closed flag. Each vertex's
		/// connecting segment is clipped straight into target as the loop runs, while the copy
		/// itself is returned unclipped for the caller to clip.
		/// </summary>
		private static QUAVIRA.Math.Geometry.Polyline3D CreateOffsetPolyline(QUAVIRA.Math.Geometry.IClipper3D clipper,
			QUAVIRA.Math.Geometry.Polyline3D polyline, QUAVIRA.Math.Vector3D offset, PolylineSet target, ref bool clipped,
			ref bool allInside, ref bool allOutside)
		{
			QUAVIRA.Math.Geometry.Polyline3D offsetPolyline = new QUAVIRA.Math.Geometry.Polyline3D(polyline.Count, polyline.Closed);
			for (int i = 0; i < polyline.Count; i++)
			{
				QUAVIRA.Math.Point3D point = polyline[i];
				QUAVIRA.Math.Point3D offsetPoint = point + offset;
				offsetPolyline.Add(offsetPoint);
				QUAVIRA.Math.Geometry.Polyline3D connection = new QUAVIRA.Math.Geometry.Polyline3D(new QUAVIRA.Math.Point3D[] { point, offsetPoint });
				ClipPolyline(clipper, target, connection, ref clipped, ref allInside, ref allOutside);
			}
			return offsetPolyline;
		}

		/// <summary>
		/// When the clipper reports clipping, every returned piece becomes a new closed polyline.
		/// Otherwise the original polyline object is added as it is, so the source set and the
		/// target share it.
		/// </summary>
		internal static void ClipClosedPolyline(QUAVIRA.Math.Geometry.IClipper3D clipper, PolylineSet target,
			QUAVIRA.Math.Geometry.Polyline3D polyline, ref bool clipped, ref bool allInside, ref bool allOutside)
		{
			bool wasClipped;
			IList<IList<QUAVIRA.Math.Point3D>> pieces = clipper.ClipPolygon(polyline, out wasClipped);
			if (wasClipped)
			{
				foreach (IList<QUAVIRA.Math.Point3D> piece in pieces)
				{
					target.Polylines.Add(new QUAVIRA.Math.Geometry.Polyline3D(true, piece));
				}
			}
			else
			{
				target.Polylines.Add(polyline);
			}
			if (wasClipped)
			{
				clipped = true;
				allInside = false;
			}
			// allOutside is cleared only when the clipper returned at least one piece. An
			// unclipped polygon that comes back with a null or empty piece list leaves it
			// unchanged.
			if (pieces != null && pieces.Count > 0) allOutside = false;
		}

		/// <summary>
		/// Inside adds the original polyline, BothSides adds the returned pieces, and Outside adds
		/// nothing. clipped is set for every result other than Inside.
		/// </summary>
		internal static void ClipPolyline(QUAVIRA.Math.Geometry.IClipper3D clipper, PolylineSet target,
			QUAVIRA.Math.Geometry.Polyline3D polyline, ref bool clipped, ref bool allInside, ref bool allOutside)
		{
			IList<QUAVIRA.Math.Geometry.Polyline3D> pieces;
			QUAVIRA.Math.Geometry.InsideTestResult testResult = clipper.Clip(polyline, out pieces);
			switch (testResult)
			{
				case QUAVIRA.Math.Geometry.InsideTestResult.Inside:
				target.Polylines.Add(polyline);
				allOutside = false;
				break;
				case
					QUAVIRA.Math.Geometry.InsideTestResult.BothSides:
				foreach (QUAVIRA.Math.Geometry.Polyline3D piece in pieces)
				{
					target.Polylines.Add(piece);
				}
				allInside = false;
				allOutside = false;
				break;
				case
					QUAVIRA.Math.Geometry.InsideTestResult.Outside:
				allInside = false;
				break;
			}
			if (testResult != QUAVIRA.Math.Geometry.InsideTestResult.Inside) clipped = true;
		}
	}

	/// <summary>
	/// A drawable wrapper that makes sure its child is drawn with continuous line type.
	/// </summary>
	internal class ContinuousLineDrawable : IDrawable, IDrawableWithOptionalBounds, IDrawableFactory
	{
		private IDrawable drawable;
		private QUAVIRA.Math.IBounds3D bounds;

		public ContinuousLineDrawable(IDrawable drawable)
		{
			this.drawable = drawable;
		}

		public int CsDepthOffset { get { return 0; } }

		/// <summary>
		/// Bounds are computed once under the continuous line type and cached for later calls, and
		/// the previous line type is put back afterwards. isFinal is always reported as true,
		/// whatever the child reports.
		/// </summary>
		public QUAVIRA.Math.IBounds3D GetBounds(DrawableDrawContext context, out bool isFinal)
		{
			isFinal = true;
			if (bounds == null)
			{
				DxfLineType previousLineType = context.LineType;
				context.LineType = context.Model.ContinuousLineType;
				bool childIsFinal;
				bounds = drawable.GetBounds(context, out childIsFinal);
				context.LineType = previousLineType;
			}
			return bounds;
		}

		/// <summary>
		/// The child is clipped under the continuous line type, just as it is drawn. A partial
		/// result is wrapped again, so it also draws with the continuous line type.
		/// </summary>
		public QUAVIRA.Math.Geometry.InsideTestResult Clip(DrawableDrawContext context, out IDrawable result)
		{
			DxfLineType previousLineType = context.LineType;
			context.LineType = context.Model.ContinuousLineType;
			IDrawable clippedDrawable;
			QUAVIRA.Math.Geometry.InsideTestResult testResult = drawable.Clip(context, out clippedDrawable);
			if (testResult == QUAVIRA.Math.Geometry.InsideTestResult.Inside)
			{
				result = this;
			}
			else if (testResult == QUAVIRA.Math.Geometry.InsideTestResult.Outside)
			{
				result = EmptyDrawable.Empty;
			}
			else
			{
				result = new ContinuousLineDrawable(clippedDrawable);
			}

			context.LineType = previousLineType;
			return testResult;
		}

		public void Draw(DrawableDrawContext context, IDrawer2D drawer)
		{
			DxfLineType previousLineType = context.LineType;
			context.LineType = context.Model.ContinuousLineType;
			drawable.Draw(context, drawer);
			context.LineType = previousLineType;
		}

		public void GetWorldBounds(DrawableDrawContext context, QUAVIRA.Math.Bounds3D bounds, bool includeAll)
		{
			// World bounds are forwarded directly to the child, without switching the line type.
			drawable.GetWorldBounds(context, bounds, includeAll);
		}

		IDrawableInstance IDrawableFactory.CreateInstance(DrawableDrawContext context)
		{
			// The instance is built around this wrapper alone; no child instance is created.
			return new EmptyDrawableInstance.BoundsWrapperInstance(this);
		}

		public IDrawable BoundsDrawable { get { return this; } }
		public QUAVIRA.Math.IBounds3D Bounds { get { return bounds; } }
		public bool ClipTest(DrawableDrawContext context, ref bool result)
		{
			return DrawableBase.TestBounds(context, this, ref result);
		}
	}

	/// <summary>
	/// A multiline text as a drawable.
	/// </summary>
	internal class TextChunkDrawable : DrawableBase, IDrawableFactory, GroupDrawable, IDrawable, IDrawableWithOptionalBounds
	{
		private QUAVIRA.Cad.Model.Text.TextChunk textChunk;
		private QUAVIRA.Math.Matrix4D transform;
		private double offset;
		private DrawableList drawables;

		/// <summary>
		/// When true, Draw always uses the prebuilt geometry in drawables instead of handing the
		/// text chunk to a drawer that can draw text.
		/// </summary>
		private bool drawAsGeometry;

		/// <summary>
		/// Both public constructors render the chunk into drawables right away; the first uses an
		/// offset of 0. The private constructor takes an existing list and builds nothing.
		/// </summary>
		public TextChunkDrawable(DrawContext context, QUAVIRA.Cad.Model.Text.TextChunk textChunk,
			QUAVIRA.Math.Matrix4D transform)
		{
			this.textChunk = textChunk;
			this.transform = transform;
			drawables = new DrawableList();
			BuildDrawables(context);
		}

		public TextChunkDrawable(DrawContext context, QUAVIRA.Cad.Model.Text.TextChunk textChunk,
			QUAVIRA.Math.Matrix4D transform, double offset)
		{
			this.textChunk = textChunk;
			this.transform = transform;
			this.offset = offset;
			drawables = new DrawableList();
			BuildDrawables(context);
		}

		private TextChunkDrawable(QUAVIRA.Cad.Model.Text.TextChunk textChunk, QUAVIRA.Math.Matrix4D transform,
			double offset, DrawableList drawables)
		{
			this.textChunk = textChunk;
			this.transform = transform;
			this.offset = offset;
			this.drawables = drawables;
		}

		internal QUAVIRA.Cad.Model.Text.TextChunk TextChunk { get { return textChunk; } set { textChunk = value; } }
		public bool DrawAsGeometry { get { return drawAsGeometry; } set { drawAsGeometry = value; } }

		public override int CsDepthOffset { get { return drawables.CsDepthOffset; } }

		/// <summary>
		/// Renders the chunk through a WireframePathDrawer that writes into drawables, using the
		/// given transform and offset, with colors corrected for the background color.
		/// </summary>
		public void BuildDrawables(DrawContext context)
		{
			WireframePathDrawer drawer = new WireframePathDrawer(context, QUAVIRA.Cad.Model.ColorHandling.CorrectForBackgroundColor,
				drawables);
			textChunk.Draw(drawer, transform, offset);
		}

		public override QUAVIRA.Math.IBounds3D Bounds { get { return bounds; } }
		private QUAVIRA.Math.IBounds3D bounds;

		public override bool ClipTest(DrawableDrawContext context,
			ref bool result)
		{
			return DrawableBase.TestBounds(context, this, ref result);
		}

		/// <summary>
		/// Bounds come from the prebuilt geometry and are cached after the first call, but isFinal
		/// is always false.
		/// </summary>
		public override QUAVIRA.Math.IBounds3D GetBounds(DrawableDrawContext context, out bool isFinal)
		{
			isFinal = false;
			if (bounds == null)
			{
				bool childIsFinal;
				bounds = drawables.GetBounds(context, out childIsFinal);
			}
			return bounds;
		}

		public override void Draw(DrawableDrawContext context, IDrawer2D drawer)
		{
			drawer.BeginText();
			var textDrawer = drawer as ITextChunkDrawer2D;
			// Native text drawing needs three things: DrawAsGeometry off, a drawer that implements
			// ITextChunkDrawer2D, and TryDrawingTextAsText set in the config. The native path
			// pushes the text transform itself because the drawer receives the chunk rather than
			// the geometry. Either path sits between BeginText and EndText.
			if (drawAsGeometry || textDrawer == null || !context.Config.TryDrawingTextAsText)
			{
				drawables.Draw(context, drawer);
			}
			else
			{
				context.SetPreTransform(transform, false);
				textDrawer.DrawTextChunk(context, context.CurrentEntity, textChunk);
				context.RestoreTransforms();
			}
			drawer.EndText();
		}

		public override void GetWorldBounds(DrawableDrawContext context, QUAVIRA.Math.Bounds3D bounds,
			bool includeAll)
		{
			drawables.GetWorldBounds(context, bounds, includeAll);
		}

		public override QUAVIRA.Math.Geometry.InsideTestResult Clip(DrawableDrawContext context,
			out IDrawable result)
		{
			// With no clipper in the context state, the text counts as inside and is returned
			// unchanged.
			if (context.ContextState?.Clipper == null)
			{
				result = this;
				return QUAVIRA.Math.Geometry.InsideTestResult.Inside;
			}
			else
			{
				IDrawable clippedDrawable;
				QUAVIRA.Math.Geometry.InsideTestResult testResult = drawables.Clip(context, out clippedDrawable);
				switch (testResult)
				{
					case QUAVIRA.Math.Geometry.InsideTestResult.Inside:
					result = this;
					break;
					case
						QUAVIRA.Math.Geometry.InsideTestResult.Outside:
					result = EmptyDrawable.Empty;
					break;
					default:
					// A partly clipped text becomes a new TextChunkDrawable that is forced to draw
					// as geometry, because the native path would draw the whole chunk. The list it
					// builds in its constructor is then replaced by the clipped result.
					TextChunkDrawable clippedText = new TextChunkDrawable(context, textChunk, transform, offset)
					{DrawAsGeometry = true};
					result = clippedText;
					DrawableList clippedList = clippedDrawable as DrawableList;
					if (clippedList == null)
					{
						// A clipped result that is not a list is put into a new list that
						// replaces the freshly built drawables.
						clippedText.drawables = new DrawableList();
						clippedText.drawables.Add(clippedDrawable);
					}
					else
					{
						clippedText.drawables = clippedList;
					}
					break;
				}
				return testResult;
			}
		}

		IDrawableInstance IDrawableFactory.CreateInstance(DrawableDrawContext context)
		{
			return new EmptyDrawableInstance.GroupInstance(this, ((IDrawableFactory)drawables).CreateInstance(context));
		}

		/// <summary>
		/// Unlike the other group drawables here, ApplyBounds and CollectCorners push no transform;
		/// the instance works on the prebuilt geometry as it is.
		/// </summary>
		public void ApplyBounds(DrawableDrawContext context, IDrawableInstance instance)
		{
			instance.CalculateBounds(context);
		}

		/// <summary>
		/// This is only called from the wrapped GroupInstance, so we present ourselves to the drawer as that
		/// wrapped instance.
		/// </summary>
		public void Draw(DrawableDrawContext context, IDrawer2D drawer, bool withClip,
			IDrawableInstance instance)
		{
			drawer.BeginText();
			var textDrawer = drawer as ITextChunkDrawer2D;
			if (drawAsGeometry || textDrawer == null || !context.Config.TryDrawingTextAsText)
			{
				instance.Draw(context, drawer, withClip);
			}
			else
			{
				context.SetPreTransform(transform, false);
				textDrawer.DrawTextChunk(context, context.CurrentEntity, textChunk);
				context.RestoreTransforms();
			}
			drawer.EndText();
		}

		/// <summary>
		/// Just like Draw, this is only meant to be called on our proxy IDrawableInstance.
		/// </summary>
		void GroupDrawable.CollectCorners(CoordSystemContext context,
			Action<QUAVIRA.Math.Point3D> cornerHandler, IDrawableInstance instance)
		{
			instance.CollectBoundsCorners(context, cornerHandler);
		}
	}

	/// <summary>
	/// A drawable that transforms its wrapped drawable by a matrix.
	/// </summary>
	internal class TransformedDrawable : IDrawable, IDrawableWithOptionalBounds, GroupDrawable, IDrawableFactory
	{
		/// <summary>
		/// The transform that is applied.
		/// </summary>
		public QUAVIRA.Math.Matrix4D transform;

		/// <summary>
		/// isIdentity is set only by the constructors, so assigning the public transform field
		/// later does not update it. The parameterless constructor leaves the transform at its
		/// default value, isIdentity false and no child.
		/// </summary>
		private bool isIdentity;
		private IDrawable child;

		public TransformedDrawable()
		{
		}

		public TransformedDrawable(QUAVIRA.Math.Matrix4D transform)
		{
			this.transform = transform;
			isIdentity = transform == QUAVIRA.Math.Matrix4D.Identity;
		}

		public TransformedDrawable(QUAVIRA.Math.Matrix4D transform, IDrawable child)
			: this(transform)
		{
			this.child = child;
		}

		public TransformedDrawable(QUAVIRA.Math.Matrix4D transform, bool isIdentity, IDrawable child)
		{
			this.transform = transform;
			this.isIdentity = isIdentity;
			this.child = child;
		}

		/// <summary>
		/// The wrapped drawable.
		/// </summary>
		public IDrawable Child { get { return child; } set { child = value; } }

		/// <summary>
		/// ClipTest always returns true, GetBounds reports null as final, and Draw and ExpandBounds
		/// throw. This wrapper is therefore drawn only through the GroupInstance made by
		/// CreateInstance.
		/// </summary>
		public bool ClipTest(DrawableDrawContext context, ref bool result)
		{
			return true;
		}

		public int CsDepthOffset { get { return 0; } }

		public QUAVIRA.Math.IBounds3D GetBounds(DrawableDrawContext context, out bool isFinal)
		{
			isFinal = true;
			return null;
		}

		public void Draw(DrawableDrawContext context, IDrawer2D drawer)
		{
			throw new NotSupportedException();
		}

		public void GetWorldBounds(DrawableDrawContext context, QUAVIRA.Math.Bounds3D bounds,
			bool includeAll)
		{
			context.SetPreTransform(transform, isIdentity);
			child.GetWorldBounds(context, bounds, includeAll);
			context.RestoreTransforms();
		}

		public void ExpandBounds(QUAVIRA.Math.Bounds3D bounds)
		{
			throw new NotSupportedException();
		}

		public QUAVIRA.Math.Geometry.InsideTestResult Clip(DrawableDrawContext context, out IDrawable result)
		{
			context.SetPreTransform(transform, isIdentity);
			IDrawable clippedChild;
			QUAVIRA.Math.Geometry.InsideTestResult testResult = child.Clip(context, out clippedChild);
			if (testResult == QUAVIRA.Math.Geometry.InsideTestResult.Inside)
			{
				result = this;
			}
			else if (testResult == QUAVIRA.Math.Geometry.InsideTestResult.Outside)
			{
				result = EmptyDrawable.Empty;
			}
			else
			{
				// A partial result wraps the clipped child with the same transform, and that
				// constructor compares the transform with Identity again.
				result = new TransformedDrawable(transform, clippedChild);
			}

			context.RestoreTransforms();
			return testResult;
		}

		IDrawableInstance IDrawableFactory.CreateInstance(DrawableDrawContext context)
		{
			return new EmptyDrawableInstance.GroupInstance(this, ((IDrawableFactory)child).CreateInstance(context));
		}

		public IDrawable BoundsDrawable { get { return this; } }
		public QUAVIRA.Math.IBounds3D Bounds { get { return null; } }
		void GroupDrawable.ApplyBounds(DrawableDrawContext context, IDrawableInstance instance)
		{
			context.SetPreTransform(transform, isIdentity);
			instance.CalculateBounds(context);
			context.RestoreTransforms();
		}

		void GroupDrawable.Draw(DrawableDrawContext context, IDrawer2D drawer, bool withClip,
			IDrawableInstance instance)
		{
			context.SetPreTransform(transform, isIdentity);
			instance.Draw(context, drawer, withClip);
			context.RestoreTransforms();
		}

		void GroupDrawable.CollectCorners(CoordSystemContext context,
			Action<QUAVIRA.Math.Point3D> cornerHandler, IDrawableInstance instance)
		{
			CoordSystemContext.State state = context.SetPreTransform(transform, isIdentity);
			instance.CollectBoundsCorners(context, cornerHandler);
			state.RestoreState(context);
		}
	}
}
