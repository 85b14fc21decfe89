/*
 * Turns the model's entities into wireframe drawables, and provides two path drawers that pass 2D
 * or 4D outline shapes to a wireframe graphics factory. Draw asks each entity in Entities for its
 * drawable and collects the results in order into one list. Both drawers clone the context's
 * transformer on each call and set the given matrix as the clone's pre-transform. With a zero
 * thickness offset, a path goes out as one transformed shape. Otherwise it is flattened into
 * polylines, drawn once at the base and again translated along z, and the two copies are joined
 * vertex by vertex with connecting segments. WireframeGraphicsPathDrawer brackets shapes with
 * BeginGeometry and EndGeometry on an IWireframeGraphicsFactory2, while PlainWireframePathDrawer
 * uses the simpler create calls of IWireframeGraphicsFactory.
 */
using System.Collections.Generic;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Drawing;
using static QUAVIRA.Cad.Drawing.DrawContext;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Drawing;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Model
{
	public partial class DxfModel
	{
		/// <summary>
		/// The drawables of the model space entities, in their order.
		/// </summary>
		public IDrawable Draw( Wireframe context, Drawing.Wireframe.DrawableStore drawableStore )
		{
			Drawing.Wireframe.DrawableList drawables = new Drawing.Wireframe.DrawableList();
			// The list keeps entity order, so later entities follow earlier ones in the result; a
			// model with no entities gives an empty list.
			foreach ( DxfEntity entity in Entities )
				drawables.Add( entity.Draw( context, drawableStore ) );
			return drawables;
		}
	}

	#region File tail

	/// <summary>
	/// Draws paths for one entity through an IWireframeGraphicsFactory2; _isPaperSpace reaches the
	/// factory only on the thick-path branch, through the polyline group writes.
	/// </summary>
	internal class WireframeGraphicsPathDrawer : IPathDrawer
	{
		private readonly DxfEntity _entity ;
		readonly Wireframe _drawContext ;
		readonly bool _isPaperSpace ;
		readonly IWireframeGraphicsFactory2 _factory ;

		public WireframeGraphicsPathDrawer(DxfEntity dxfEntity, Wireframe drawContext, bool isPaperSpace, IWireframeGraphicsFactory2 factory)
		{
			this._entity = dxfEntity ;
			_drawContext = drawContext ;
			_isPaperSpace = isPaperSpace ;
			_factory = factory ;
		}

		public void DrawPath(IShape4D shape, Color color)
		{
			FlatShape4D flattenedShape = shape.ToFlatShape() ;
			// A 4D shape is split into a flat 2D shape plus its transformation and drawn with no
			// thickness, never as a text path.
			DrawPath(flattenedShape.FlatShape, flattenedShape.Transformation, color, flattenedShape.IsFilled, false, 0) ;
		}

		public void DrawPath(IShape2D shape, Matrix4D transform, Color color, bool isFilled, bool isTextPath,
			double thicknessOffset)
		{
			// Shapes without segments produce nothing, not even an empty geometry bracket.
			if (!shape.HasSegments)
				return ;

			// Cloning keeps the SetPreTransform below local to this call, so the context's own
			// transformer is not changed.
			IClippingTransformer clippingTransformer = (IClippingTransformer)_drawContext.GetTransformer().Clone() ;
			clippingTransformer.SetPreTransform(transform) ;

			// This is an exact zero test, so any nonzero offset, however small, takes the extruded
			// polyline branch.
			if (thicknessOffset == 0.0)
			{
				var flatShape4D = new FlatShape4D(shape, isFilled) ;
				IShape4D transformedShape = clippingTransformer.Transform(flatShape4D) ;
				// A fully clipped shape returns before BeginGeometry, so no empty geometry is
				// opened.
				if (transformedShape.IsEmpty)
					return ;
				IWireframeGraphicsFactory2 factory2 = _factory ;
				// BeginGeometry and EndGeometry must bracket CreateShape; a filled shape passes
				// true and then false for the last two flags, and an outline passes the reverse.
				factory2.BeginGeometry(_entity, _drawContext, _drawContext.GetPlotColor(_entity, color, false), false, isFilled,
					!isFilled) ;
				factory2.CreateShape(_entity, transformedShape) ;
				factory2.EndGeometry() ;
				return ;
			}

			// Flattening uses the configured epsilon, and the same contour list is transformed
			// twice, once for each end of the extrusion, so the two results line up contour by
			// contour.
			IList<Polyline2D> flattenedShapeContours =
					ShapeTool.GetFlattened(shape, _drawContext.Config.ShapeFlattenEpsilon) ;
			IList<Polyline4D> transformedMainLines = DxfUtil.TransformAndClip(
					flattenedShapeContours, isFilled, clippingTransformer) ;
			ArgbColor wireColor = _drawContext.GetPlotColor(_entity, color, false) ;
			DrawingHelpers.WritePolylineGroup(_entity, _drawContext, _factory, wireColor, isTextPath, false, true,
				_isPaperSpace, transformedMainLines) ;

			// The second pass uses a translation of (0, 0, thicknessOffset) as the pre-transform,
			// which gives the far end of the extrusion.
			clippingTransformer.SetPreTransform(Transformation4D.Translation(0, 0, thicknessOffset)) ;
			IList<Polyline4D> transformedOffsetLines = DxfUtil.TransformAndClip(
					flattenedShapeContours, isFilled, clippingTransformer) ;
			DrawingHelpers.WritePolylineGroup(_entity, _drawContext, _factory, wireColor, isTextPath, false, true,
				_isPaperSpace, transformedOffsetLines) ;
			// One two-point polyline and one one-element list are reused for every connector; the
			// points are overwritten for each vertex instead of allocating per edge.
			var connectingContour = new Polyline4D(2) ;
			connectingContour.Add(Vector4D.Zero) ;
			connectingContour.Add(Vector4D.Zero) ;
			var connectingContours = new List<Polyline4D>(1) { connectingContour } ;
			// Walks contours and vertices backwards, pairing each base vertex with the vertex at
			// the same index in the offset contour, so both lists are expected to have matching
			// contour and vertex counts.
			for (var contourIndex = transformedMainLines.Count - 1; contourIndex >= 0; contourIndex--)
			{
				Polyline4D contour = transformedMainLines[contourIndex] ;
				Polyline4D offsetContour = transformedOffsetLines[contourIndex] ;
				for (int vertexIndex = contour.Count - 1; vertexIndex >= 0; vertexIndex--)
				{
					connectingContour[0] = contour[vertexIndex] ;
					connectingContour[1] = offsetContour[vertexIndex] ;
					DrawingHelpers.WritePolylines(_entity, _drawContext, _factory, wireColor, isTextPath, false,
						true, connectingContours) ;
				}
			}
		}

		public void DrawCharPath(IShape2D shape, Matrix4D transform, Color color, bool isFilled,
			double thicknessOffset)
		{
			DrawPath(shape, transform, color, isFilled, true, thicknessOffset) ;
		}

		public bool IsSeparateCharDrawingPreferred()
		{
			return false ;
		}
	}

	/// <summary>
	/// Uses the same drawing logic as WireframeGraphicsPathDrawer, but targets an
	/// IWireframeGraphicsFactory whose create calls each take the entity, context and color, with
	/// no begin or end bracket.
	/// </summary>
	internal class PlainWireframePathDrawer : IPathDrawer
	{
		private readonly DxfEntity _entity ;
		readonly Wireframe _drawContext ;
		bool _isPaperSpace ;
		readonly IWireframeGraphicsFactory _factory ;

		public PlainWireframePathDrawer(DxfEntity dxfEntity, Wireframe drawContext, bool isPaperSpace,
			IWireframeGraphicsFactory factory)
		{
			_entity = dxfEntity ;
			_drawContext = drawContext ;
			_isPaperSpace = isPaperSpace ;
			_factory = factory ;
		}

		public void DrawPath(IShape4D shape, Color color)
		{
			// Empty input returns before the transformer is called at all.
			if (shape.IsEmpty)
				return ;

			// The context's transformer is used directly, without a clone, because no
			// pre-transform is set here.
			IShape4D transformedShape = _drawContext.GetTransformer().Transform(shape) ;
			if (transformedShape.IsEmpty)
				return ;
			_factory.CreateShape(_entity, _drawContext, _drawContext.GetPlotColor(_entity, color, false), false, transformedShape) ;
		}

		public void DrawPath(IShape2D shape, Matrix4D transform, Color color, bool isFilled, bool isTextPath,
			double thicknessOffset)
		{
			if (!shape.HasSegments)
				return ;

			IClippingTransformer clippingTransformer = (IClippingTransformer)_drawContext.GetTransformer().Clone() ;
			clippingTransformer.SetPreTransform(transform) ;
			IWireframeGraphicsFactory factory2 = _factory ;
			if (thicknessOffset == 0.0)
			{
				// Input that is not a GeneralShape2D is wrapped in a new one before it becomes a
				// flat 4D shape; a GeneralShape2D is used as it is.
				IShape2D shape2D = shape as GeneralShape2D ?? new GeneralShape2D(shape, true) ;
				IShape4D flatShape4D = new FlatShape4D(shape2D, isFilled) ;
				IShape4D transformedShape = clippingTransformer.Transform(flatShape4D) ;
				if (transformedShape.IsEmpty)
					return ;

				// Unlike the other drawer, this branch passes isTextPath to the factory.
				factory2.CreateShape(_entity, _drawContext, _drawContext.GetPlotColor(_entity, color, false), isTextPath, transformedShape) ;
				return ;
			}

			IList<Polyline2D> flattenedShapeContours =
					ShapeTool.GetFlattened(shape, _drawContext.Config.ShapeFlattenEpsilon) ;
			IList<Polyline4D> transformedMainLines = DxfUtil.TransformAndClip(
					flattenedShapeContours, isFilled, clippingTransformer) ;
			ArgbColor wireColor = _drawContext.GetPlotColor(_entity, color, false) ;
			factory2.CreatePathAsOne(_entity, _drawContext, wireColor, isTextPath, transformedMainLines, false) ;

			clippingTransformer.SetPreTransform(Transformation4D.Translation(0, 0, thicknessOffset)) ;
			IList<Polyline4D> transformedOffsetLines = DxfUtil.TransformAndClip(
					flattenedShapeContours, isFilled, clippingTransformer) ;
			factory2.CreatePathAsOne(_entity, _drawContext, wireColor, isTextPath, transformedOffsetLines, false) ;

			// Each base vertex is joined to its twin in the offset contour by a single line, so a
			// 4-vertex square gives 4 edges along z.
			for (var contourIndex = transformedMainLines.Count - 1; contourIndex >= 0; contourIndex--)
			{
				Polyline4D contour = transformedMainLines[contourIndex] ;
				Polyline4D offsetContour = transformedOffsetLines[contourIndex] ;
				for (int vertexIndex = contour.Count - 1; vertexIndex >= 0; vertexIndex--)
				{
					factory2.CreateLine(_entity, _drawContext, wireColor, isTextPath, contour[vertexIndex],
						offsetContour[vertexIndex]) ;
				}
			}
		}

		public void DrawCharPath(IShape2D shape, Matrix4D transform, Color color, bool isFilled,
			double thicknessOffset)
		{
			DrawPath(shape, transform, color, isFilled, true, thicknessOffset) ;
		}

		public bool IsSeparateCharDrawingPreferred()
		{
			return false ;
		}
	}
	#endregion
}
