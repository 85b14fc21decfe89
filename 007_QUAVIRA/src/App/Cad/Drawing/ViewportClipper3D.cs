/*
 * Clips model-space geometry against a viewport's clip volume. Each method first moves its input
 * into clip space with clipMatrix and lets a BlinnClipper3D do the clipping or inside test there.
 * The polyline and 3D polygon methods then map the resulting pieces back through
 * inverseClipMatrix, which the constructor computes once. Front and back clipping follow the
 * viewport's flags.
 */
using System;
using System.Collections.Generic;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Drawing
{
	/// <summary>
	/// A clipper that clips model geometry against a viewport's clip volume.
	/// </summary>
	internal class ViewportClipper3D : IClipper3D
	{
		private DxfViewport viewport;
		private double linearTolerance;
		private double angularTolerance;
		private Matrix4D clipMatrix;
		private Matrix4D inverseClipMatrix;
		private BlinnClipper3D clipper;

		public ViewportClipper3D(DxfViewport viewport, double linearTolerance, double angularTolerance)
		{
			this.viewport = viewport;
			if (viewport == null)
				throw new ArgumentException(global::StringLookup.GetString(83020));
			this.linearTolerance = linearTolerance;
			this.angularTolerance = angularTolerance;
			this.clipMatrix = viewport.GetModelToClipTransform();
			// The inverse is computed once here so that clip results can be mapped back to model
			// space without inverting again.
			this.inverseClipMatrix = this.clipMatrix.GetInverse();
			this.clipper = new BlinnClipper3D(viewport.FrontClippingActive, viewport.BackClippingActive);
		}

		private ViewportClipper3D()
		{
		}

		/// <summary>
		/// Clips <paramref name="segment"/> as a polyline of two points.
		/// </summary>
		public IList<Segment3D> Clip(Segment3D segment)
		{
			// A piece with n points yields n - 1 segments. If no pieces come back, the result is
			// an empty list.
			Clip(new Polyline3D(segment.Start, segment.End), out IList<Polyline3D> parts);
			List<Segment3D> result = new List<Segment3D>();
			foreach (Polyline3D part in parts)
				for (int i = 1; i < part.Count; i++) result.Add(new Segment3D(part[i - 1], part[i]));
			return result;
		}

		public InsideTestResult Clip(Polyline3D polyline, out IList<Polyline3D> clippedPolylines)
		{
			Polyline3D input = polyline.GetTransformed(clipMatrix);
			IList<Polyline3D> clippedPolylines2;
            InsideTestResult result = this.clipper.Clip(input, out clippedPolylines2);
			clippedPolylines = new List<Polyline3D>(clippedPolylines2.Count);
			foreach (Polyline3D clippedPolyline in clippedPolylines2)
			{
				// Each clipped polyline is moved back to model space in place before it is
				// returned.
				clippedPolyline.Transform(inverseClipMatrix);
                clippedPolylines.Add(clippedPolyline);
			}
			return result;
		}

		public InsideTestResult Clip(ClippedPolyline3D polyline, out ClippedPolyline3D clippedPolyline)
		{
			// Follows the same path as the overload above, but for a single result whose polyline
			// is mapped back in place.
			ClippedPolyline3D input = polyline.GetTransformed(clipMatrix);
            InsideTestResult result = this.clipper.Clip(input, out clippedPolyline);
			clippedPolyline.Polyline.Transform(inverseClipMatrix);
			return result;
		}

		public IList<IList<Point2D>> ClipPolygon(IList<Point2D> unitClipPolygon,
			Bounds2D boundsOfPolygon, Matrix4D boundsTransformationMatrix,
			out bool complete)
		{
            // boundsTransformationMatrix is applied before clipMatrix, and the clipper's polygons
            // are returned without being mapped back.
            return clipper.ClipPolygon(unitClipPolygon, boundsOfPolygon, clipMatrix * boundsTransformationMatrix, out complete);
		}

		protected static readonly IList<IList<Point2D>> emptyPolygons2D = new Polygon2D[0];

		public IList<IList<Point3D>> ClipPolygon(IList<Point3D> worldPolygon, out bool complete)
		{
			Polygon3D p = new Polygon3D(clipMatrix, worldPolygon);
            IList<IList<Point3D>> clippedPolygons = clipper.ClipPolygon(p, out complete);
			// When there are no pieces, the shared empty array is returned instead of a new list.
			if (clippedPolygons.Count == 0)
				return emptyPolygons3D;
			// Each result is wrapped with inverseClipMatrix, mirroring how the input was wrapped
			// with clipMatrix.
			IList<IList<Point3D>> transformedClippedPolygons = new List<IList<Point3D>>(clippedPolygons.Count);
            for (int i = 0; i < clippedPolygons.Count; i++)
				transformedClippedPolygons.Add(new Polygon3D(inverseClipMatrix, clippedPolygons[i]));
            return transformedClippedPolygons;
		}

		protected static readonly IList<IList<Point3D>> emptyPolygons3D = new Polygon3D[0];

		public bool IsInside(Point3D model)
		{
            // The point is moved into clip space before the test.
            return clipper.IsInside(clipMatrix.Transform(model));
		}

		public InsideTestResult TryIsInside(Bounds3D box)
		{
			// Uninitialized bounds hold no geometry and count as outside.
			if (!box.Initialized)
				return InsideTestResult.Outside;
			// The box is rebuilt from all of its transformed corners because the transformed box
			// need not stay axis-aligned. The resulting box encloses it and can be larger.
			Bounds3D b = new Bounds3D();
			IList<Point3D> corners = box.GetCorners();
			foreach (Point3D corner in corners)
				b.Update(clipMatrix.Transform(corner));
            return clipper.TryIsInside(b);
		}
	}
}
