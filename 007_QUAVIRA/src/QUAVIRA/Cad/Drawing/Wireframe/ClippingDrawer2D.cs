using System;
using System.Collections.Generic;

using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Drawing;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;
using QUAVIRA.Cad.Drawing;

namespace QUAVIRA.Cad.Drawing.Wireframe
{
	/// <summary>
	/// 2D drawer that clips what it draws before passing it on to another drawer.
	/// </summary>
	internal class ClippingDrawer2D : IDrawer2D
	{
		#region Construction

		/// <summary>
		/// Constructs an instance.
		/// </summary>
		/// <param name="graphicsConfig">The graphics configuration.</param>
		/// <param name="drawer">The drawer being decorated.</param>
		/// <param name="clipper">The clipper to use for clipping.</param>
		public ClippingDrawer2D(GraphicsConfig graphicsConfig, IDrawer2D drawer, BlinnClipper2D clipper)
		{
			_config = graphicsConfig;
			_innerDrawer = drawer;
			_clipper = clipper;
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets or sets the graphics configuration.
		/// </summary>
		public GraphicsConfig Config
		{
			get { return _config; }
			set { _config = value; }
		}

		/// <summary>
		/// Gets or sets the drawer being decorated.
		/// </summary>
		public IDrawer2D InnerDrawer
		{
			get { return _innerDrawer; }
			set { _innerDrawer = value; }
		}

		/// <summary>
		/// Gets or sets the clipper to use for clipping.
		/// </summary>
		public BlinnClipper2D Clipper
		{
			get { return _clipper; }
			set { _clipper = value; }
		}

		#endregion

		#region Overrides of IDrawer2D

		/// <summary>
		/// Indicates a new entity is being drawn.
		/// </summary>
		/// <param name="drawableEntity">Drawable entity.</param>
		public void BeginEntity(IEntityDrawableInstance drawableEntity)
		{
			_innerDrawer.BeginEntity(drawableEntity);
		}

		/// <summary>
		/// Indicates an entity ends being drawn.
		/// </summary>
		public void EndEntity()
		{
			_innerDrawer.EndEntity();
		}

		/// <summary>
		/// Indicates a new text is being drawn.
		/// </summary>
		public void BeginText()
		{
		}

		/// <summary>
		/// Indicates a text ends being drawn.
		/// </summary>
		public void EndText()
		{
		}

		/// <summary>
		/// Draws a dot.
		/// </summary>
		/// <param name="point">Point to draw.</param>
		public void DrawDot(Point2D point)
		{
			if (_clipper.IsInside(point))
				_innerDrawer.DrawDot(point);
		}

		/// <summary>
		/// Draws a dot without taking into account line weight.
		/// </summary>
		/// <param name="point">Point to draw.</param>
		public void DrawDotWithoutLineWeight(Point2D point)
		{
			if (_clipper.IsInside(point))
				_innerDrawer.DrawDotWithoutLineWeight(point);
		}

		/// <summary>
		/// Draws a flat bezier path, clipping its flattened form where needed.
		/// </summary>
		/// <param name="shape">Path to draw.</param>
		/// <param name="transform">Transform from the shape's coordinates to the 2D coordinates.</param>
		public void DrawFlatBezierPath(IShape4D shape, Matrix4D transform)
		{
			// The shape is flattened once, using the configured epsilon, so every polyline can be
			// tested by the clipper; the flattened form is drawn only when at least one polyline
			// was clipped.
			Polyline2DCollection polylines = ShapeTool.GetFlattened(shape.ToShape2D(transform), _config.ShapeFlattenEpsilon);
			if (shape.IsFilled)
			{
				List<IList<Point2D>> newPolylines = new List<IList<Point2D>>();
				bool anyClipped = false;
				foreach (Polyline2D polyline in polylines)
				{
					bool polylineClipped;
					// True asks the clipper to treat the polyline as a filled area, so the clipped
					// pieces stay closed regions rather than open line runs.
					IList<Polyline2D> clippedLines = _clipper.Clip(polyline, true, out polylineClipped);
					if (polylineClipped)
					{
						// A single polyline may split into several pieces, or into none when it
						// lies wholly outside the clip region.
						newPolylines.AddRange(clippedLines);
						anyClipped = true;
					}
					else
						newPolylines.Add(polyline);
				}

				// Once any polyline is clipped, the whole filled path goes out as a flattened fill
				// with the default fill mode; otherwise the original curved shape is passed on
				// unchanged.
				if (anyClipped)
					_innerDrawer.FillPath(newPolylines, default(FillMode));
				else
					_innerDrawer.DrawFlatBezierPath(shape, transform);
			}
			else
			{
				List<Polyline2D> newPolylines = new List<Polyline2D>();
				bool anyClipped = false;
				foreach (Polyline2D polyline in polylines)
				{
					bool polylineClipped;
					// False clips as open lines, so a closed outline cut by the clip boundary
					// comes back as open pieces that each carry their own Closed flag.
					IList<Polyline2D> clippedPolylines = _clipper.Clip(polyline, false, out polylineClipped);
					if (polylineClipped)
					{
						newPolylines.AddRange(clippedPolylines);
						anyClipped = true;
					}
					else
						newPolylines.Add(polyline);
				}

				if (anyClipped)
				{
					// Each piece is drawn separately with its own Closed flag, because a piece cut
					// from a closed outline must not be joined back to its start.
					foreach (Polyline2D polyline in newPolylines)
					{
						_innerDrawer.DrawLines(polyline, polyline.Closed);
					}
				}
				else
					_innerDrawer.DrawFlatBezierPath(shape, transform);
			}
		}

		/// <summary>
		/// Draws an image.
		/// </summary>
		/// <param name="image">Image to draw.</param>
		/// <param name="clippingPolygons">Polygons clipping the image.</param>
		/// <param name="transform">Transform to use for drawing.</param>
		public void DrawImage(DxfRasterImage image, IList<Polygon2D> clippingPolygons, Matrix4D transform)
		{
			IList<Polygon2D> polygons = GetClippedPolygons(clippingPolygons);
			// The test is on the clipped result, so an image whose polygons all clip away is skipped.
			if (polygons.Count > 0)
				_innerDrawer.DrawImage(image, polygons, transform);
		}

		/// <summary>
		/// Draws a line.
		/// </summary>
		/// <param name="p1">Line's first point.</param>
		/// <param name="p2">Line's second point.</param>
		public void DrawLine(Point2D p1, Point2D p2)
		{
			Segment2D? clipped = _clipper.Clip(new Segment2D(p1, p2));
			// A null result means the segment lies wholly outside the clip region, so nothing is
			// drawn.
			if (clipped != null)
			{
				Segment2D p = (Segment2D)clipped;
				_innerDrawer.DrawLine(p.Start, p.End);
			}
		}

		/// <summary>
		/// Draws lines through specified points. If the polyline is not closed
		/// no visible line segment exists between the last and first point in the array.
		/// </summary>
		/// <param name="polygonPoints">The polyline points.</param>
		/// <param name="closed">True if it was closed, false otherwise.</param>
		public void DrawLines(IList<Point2D> polygonPoints, bool closed)
		{
			bool polylineClipped;
			IList<Polyline2D> result = _clipper.Clip(new Polyline2D(closed, polygonPoints), out polylineClipped);
			// When the clipper reports a clip, a null or empty result means nothing is visible, so
			// nothing is drawn.
			if (polylineClipped)
			{
				if (result != null && result.Count > 0)
				{
					for (int i = 0, j = result.Count; i < j; i++)
					{
						Polyline2D polyline = result[i];
						_innerDrawer.DrawLines(polyline, polyline.Closed);
					}
				}
			}
			else
				_innerDrawer.DrawLines(polygonPoints, closed);
		}

		/// <summary>
		/// Draws a scalable image.
		/// </summary>
		/// <param name="image">Scalable image to draw.</param>
		/// <param name="lowResImageSize">Low resolution image size.</param>
		/// <param name="clippingPolygons">Polygons clipping the image.</param>
		/// <param name="transform">Transform to use for the drawing.</param>
		public void DrawScalableImage(IBitmapProvider image, Size2D lowResImageSize, IList<Polygon2D> clippingPolygons, Matrix4D transform)
		{
			IList<Polygon2D> polygons = GetClippedPolygons(clippingPolygons);
			if (polygons.Count > 0)
				_innerDrawer.DrawScalableImage(image, lowResImageSize, polygons, transform);
		}

		/// <summary>
		/// Gets the clipped polygons, for the specified input polygons.
		/// </summary>
		/// <param name="polygons">Input polygons.</param>
		/// <returns>Clipped polygons.</returns>
		private IList<Polygon2D> GetClippedPolygons(IList<Polygon2D> polygons)
		{
			List<IList<Point2D>> resultClippedPolygons = new List<IList<Point2D>>();
			bool clipped = false;
			foreach (Polygon2D polygon2D in polygons)
			{
				bool polylineClipped;
				// Each polygon is clipped as a closed, filled region, since it bounds an image
				// area.
				IList<Polyline2D> clippedPolygon = _clipper.Clip(new Polyline2D(true, polygon2D), true, out polylineClipped);
				if (polylineClipped)
				{
					clipped = true;
					resultClippedPolygons.AddRange(clippedPolygon);
				}
				else
					resultClippedPolygons.Add(polygon2D);
			}
			// When nothing was clipped, the caller's own list is returned as is.
			IList<Polygon2D> polygons2D = polygons;
			if (clipped)
			{
				polygons2D = new List<Polygon2D>(resultClippedPolygons.Count);
				foreach (IList<Point2D> polygonPoints in resultClippedPolygons)
				{
					// Unclipped entries are already Polygon2D and are reused; clipped pieces are
					// wrapped in a new Polygon2D.
					Polygon2D polygon = polygonPoints as Polygon2D;
					if (polygon == null)
						polygon = new Polygon2D(polygonPoints);
					polygons2D.Add(polygon);
				}
			}
			return polygons2D;
		}

		/// <summary>
		/// Fills the polygon described by the specified polyline.
		/// </summary>
		/// <param name="polygonPoints">Polygon definition.</param>
		public void FillLines(IList<Point2D> polygonPoints)
		{
			bool polylineClipped;
			IList<Polyline2D> result = _clipper.Clip(new Polyline2D(true, polygonPoints), true, out polylineClipped);
			if (polylineClipped)
			{
				if (result != null && result.Count > 0)
				{
					for (int i = 0, j = result.Count; i < j; i++)
					{
						Polyline2D polyline = result[i];
						_innerDrawer.FillLines(polyline);
					}
				}
			}
			else
				_innerDrawer.FillLines(polygonPoints);
		}

		/// <summary>
		/// Fills a path with the specified fill mode.
		/// </summary>
		/// <param name="polylines">The 2D polylines forming the path.</param>
		/// <param name="fillMode">The fill mode.</param>
		public void FillPath(IList<IList<Point2D>> polylines, FillMode fillMode)
		{
			List<IList<Point2D>> newPolylines = new List<IList<Point2D>>();
			bool anyClipped = false;
			foreach (IList<Point2D> polygonPoints in polylines)
			{
				bool polylineClipped;
				// Every subpath is clipped as a closed region regardless of how it was given,
				// because it bounds a fill.
				IList<Polyline2D> result = _clipper.Clip(new Polyline2D(true, polygonPoints), true, out polylineClipped);
				if (polylineClipped)
				{
					newPolylines.AddRange(result);
					anyClipped = true;
				}
				else
					newPolylines.Add(polygonPoints);
			}
			// The original list is passed on when nothing was clipped, so the inner drawer sees
			// the caller's subpaths exactly.
			if (anyClipped)
				_innerDrawer.FillPath(newPolylines, fillMode);
			else
				_innerDrawer.FillPath(polylines, fillMode);
		}

		/// <summary>
		/// Sets the color and line weight.
		/// </summary>
		/// <param name="color">Color.</param>
		/// <param name="lineWeightIndex">Line weight index.</param>
		public void Set(ArgbColor color, short lineWeightIndex)
		{
			_innerDrawer.Set(color, lineWeightIndex);
		}

		/// <summary>
		/// Sets the color.
		/// </summary>
		/// <param name="color">Color.</param>
		public void SetColor(ArgbColor color)
		{
			_innerDrawer.SetColor(color);
		}

		/// <summary>
		/// Sets the line weight.
		/// </summary>
		/// <param name="lineWeightIndex">Line weight index.</param>
		public void SetLineWeight(short lineWeightIndex)
		{
			_innerDrawer.SetLineWeight(lineWeightIndex);
		}
		#endregion

		#region Private Fields

		private GraphicsConfig _config;
		private IDrawer2D _innerDrawer;
		private BlinnClipper2D _clipper;

		#endregion
	}
}
