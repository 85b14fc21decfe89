/*
 * Draws a bitmap whose pixel space is mapped by an OCS to WCS transform and cut to one or more
 * clip polygons given in pixel coordinates. A separate frame drawable supplies the bounds, the
 * cull test and an optional outline. Clip narrows the polygons against the context's clipper and
 * returns either this object, an empty drawable or a new instance with the clipped polygons and
 * frame.
 */
using System;
using System.Collections.Generic;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Drawing;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Drawing.Wireframe;

/// <summary>
/// Drawable that draws a bitmap clipped by a polygon.
/// </summary>
internal class ScalableImageDrawable : DrawableBase
{
	private IBitmapProvider bitmapProvider;
	private Size2D size;
	private IList<Polygon2D> polygons;
	private Matrix4D ocsToWcs;
	/// <summary>
	/// Outline of the image, which Bounds, GetBounds and the optional frame drawing all read.
	/// </summary>
	private IDrawable frameDrawable;
	public IBitmapProvider BitmapProvider { get => bitmapProvider; set => bitmapProvider = value; }
	public Size2D Size { get => size; set => size = value; }
	public IList<Polygon2D> Polygons { get => polygons; set => polygons = value; }
	/// <summary>
	/// OCS -> WCS transform.
	/// </summary>
	public Matrix4D Transform { get => ocsToWcs; set => ocsToWcs = value; }
	public override IBounds3D Bounds => frameDrawable.Bounds;

	public ScalableImageDrawable() { }

	/// <summary>
	/// Constructor outside of drawing of entities.
	/// </summary>
	public ScalableImageDrawable(IBitmapProvider bitmapProvider, QUAVIRA.Math.Size2D pixelSize, QUAVIRA.Math.Geometry.Polygon2D clipBoundaryInPixels, Matrix4D transform)
	{
		this.bitmapProvider = bitmapProvider;
		size = pixelSize;
		polygons = new Polygon2D [] { clipBoundaryInPixels };
		ocsToWcs = transform;
		// Closed polyline through the clip boundary corners mapped to WCS, used as the frame.
		var polyline = new Polyline3D(true);
		foreach (Point2D point in clipBoundaryInPixels)
			polyline.Add(transform.TransformTo3D(point));
		frameDrawable = PolylineDrawable2.CreateDrawable(polyline);
	}

	/// <summary>
	/// Constructor for drawing an actual entity.
	/// </summary>
	public ScalableImageDrawable(IBitmapProvider bitmapProvider, QUAVIRA.Math.Size2D pixelSize, IList<Polygon2D> clipBoundariesInPixels, Matrix4D transform, IDrawable frameDrawable)
	{
		this.bitmapProvider = bitmapProvider;
		size = pixelSize;
		polygons = clipBoundariesInPixels;
		ocsToWcs = transform;
		this.frameDrawable = frameDrawable;
	}

	public override bool ClipTest(DrawableDrawContext context, ref bool anyChildVisible)
		=> DrawableBase.TestBounds(context, this, ref anyChildVisible);

	public override IBounds3D GetBounds(DrawableDrawContext drawContext, out bool isFlat)
		=> frameDrawable.GetBounds(drawContext, out isFlat);

	public override InsideTestResult Clip(DrawableDrawContext context, out IDrawable newDrawable)
	{
		var clipper = context.ContextState?.Clipper;
		if (clipper == null)
		{
			newDrawable = this;
			return InsideTestResult.Inside;
		}
		// Maps pixel coordinates into the context coordinate system the clipper works in.
		var transform = context.ContextState.OcsToContextCs * ocsToWcs;
		var result = InsideTestResult.Inside;
		bool oneHundredPercentInside = true;
		var clippedClipBoundaries = new List<Polygon2D>(polygons?.Count ?? 1);
		// With no polygons the whole image is used, with its edges half a pixel outside the pixel
		// centres: a 4 by 3 image gives corners (-0.5, -0.5) and (3.5, 2.5).
		var clipBoundaries = polygons ?? new Polygon2D [] { new Polygon2D(new Point2D [] {
			new(-0.5, -0.5), new(size.X - 0.5, -0.5), new(size.X - 0.5, size.Y - 0.5), new(-0.5, size.Y - 0.5)
		})};
		foreach (var clipBoundary in clipBoundaries)
		{
			var clipBounds = new Bounds2D();
			clipBounds.Update(clipBoundary);
			// Any boundary the clipper reports as clipped means the image is not wholly inside,
			// even if parts of it remain.
			var clippedClipBoundary = clipper.ClipPolygon(clipBoundary, clipBounds, transform, out bool clipped);
			if (clipped)
				oneHundredPercentInside = false;
			if (clippedClipBoundary.Count > 0)
			{
				foreach (var poly in clippedClipBoundary)
					clippedClipBoundaries.Add(new Polygon2D(poly));
			}
		}
		if (oneHundredPercentInside)
		{
			newDrawable = this;
			return InsideTestResult.Inside;
		}
		// Nothing survived in any boundary, so the image is dropped.
		if (clippedClipBoundaries.Count == 0)
		{
			newDrawable = EmptyDrawable.Empty;
			result = InsideTestResult.Outside;
		}
		else
		{
			// Only the clipped frame output is kept; the frame's own result is not checked.
			frameDrawable.Clip(context, out var clippedFrame);
			newDrawable = new ScalableImageDrawable(bitmapProvider, size, clippedClipBoundaries, ocsToWcs, clippedFrame);
			result = InsideTestResult.BothSides;
		}
		return result;
	}

	public override void Draw(DrawableDrawContext context, IDrawer2D drawer2D)
	{
		drawer2D.DrawScalableImage(bitmapProvider, size, polygons, context.CurrentCoordSystem.OcsToDcs * ocsToWcs);
		// The frame outline is drawn over the image only when the config asks for it.
		if (context.Config.DrawImageFrame)
			frameDrawable.Draw(context, drawer2D);
	}

	public override void GetWorldBounds(DrawableDrawContext context, QUAVIRA.Math.Bounds3D bounds, bool bConsiderHidden)
	{
		// The extent comes from the four corners of the full pixel rectangle, from 0 to size, not
		// from the clip polygons.
		var transform = context.CurrentCoordSystem.OcsToDcs * ocsToWcs;
		bounds.Update(transform.TransformTo3D(Point2D.Zero));
		bounds.Update(transform.TransformTo3D(new Point2D(size.X, 0)));
		bounds.Update(transform.TransformTo3D(new Point2D(size.X, size.Y)));
		bounds.Update(transform.TransformTo3D(new Point2D(0, size.Y)));
	}
}
