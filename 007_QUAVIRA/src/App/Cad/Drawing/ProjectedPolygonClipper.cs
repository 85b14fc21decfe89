/*
 * Clips 4D segments and polylines against a 2D polygon that is extended along a projection. Each
 * point is mapped by inverseTransform into the polygon's 2D space, clipped there by the Garlavia
 * 2D or 3D clipper, and mapped back to 4D by transform. The invert flag decides whether the area
 * inside or outside the polygon is kept. The one-element arrays are reused by every call instead
 * of being allocated each time. PrependTransform changes both matrices in place, and Clone builds
 * a copy with its own clippers over the same polygon.
 */
#region Using directives

using System;
using System.Collections.Generic;

using QUAVIRA.Cad.Base;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

#endregion

namespace QUAVIRA.Cad.Drawing
{
	internal class ProjectedPolygonClipper : AbstractClipperBase4D, IClipShape, ITransformedClipper, ICloneable<IClipShape>
	{
		/// <summary>
		/// The nonzero winding rule counts a point as inside wherever the polygon winds around it,
		/// so self-overlapping parts stay filled; both clippers receive this rule.
		/// </summary>
		private const PolygonFillMode FillMode = PolygonFillMode.NonZero;
		// Create a collection with a single shape, then reuse it for all clip operations, for performance reasons.
		private readonly Polygon2D[] shapes = new Polygon2D[1];
		/// <summary>
		/// IsInsideShape tests single points against this polygon directly, bypassing the clippers.
		/// </summary>
		private readonly Polygon2D shape;
		/// <summary>
		/// When true, the area outside the polygon is kept, both in the clippers and in
		/// IsInsideShape.
		/// </summary>
		private readonly bool invert;
		private GarlaviaClipper2D clipper2D;
		private GarlaviaClipper3D clipper3D;
		/// <summary>
		/// Two-point line that is reused for the edge-on plane case; it holds NaN until Clip fills
		/// it.
		/// </summary>
		private readonly Polyline2D traceLine = new Polyline2D(new Point2D[] { Point2D.NaN, Point2D.NaN });
		private readonly Point2D boundsCenter;
		/// <summary>
		/// Length of the bounds diagonal, for example 5 for a 4 by 3 box; it is used as the
		/// half-length of the trace line, so that line always reaches across the whole polygon.
		/// </summary>
		private readonly double boundsSize;
		private QUAVIRA.Math.Matrix4D transform;
		/// <summary>
		/// Maps 4D points back into polygon space; the constructor and PrependTransform keep it
		/// paired with transform.
		/// </summary>
		private QUAVIRA.Math.Matrix4D inverseTransform;
		private readonly Bounds2D bounds;
		private readonly Polygon2D[] polygonBuffer = new Polygon2D[1];
		private readonly Polyline2D[] polyline2DBuffer = new Polyline2D[1];
		private readonly Polyline3D[] polyline3DBuffer = new Polyline3D[1];
		private readonly ClippedPolyline3D[] clippedPolyline3DBuffer = new ClippedPolyline3D[1];

		#region Constructors

		/// <summary>
		/// Every field is set before the inverse is checked; a singular transformation makes the
		/// constructor throw ArgumentException.
		/// </summary>
		public ProjectedPolygonClipper(QUAVIRA.Math.Matrix4D transformation, Polygon2D polygon, bool inside)
		{
			shape = polygon;
			invert = inside;
			// Create a collection with a single shape, then reuse it for all clip operations, for performance reasons.
			shapes[0] = polygon;
			clipper2D = new GarlaviaClipper2D(shapes, invert, FillMode);
			clipper3D = new GarlaviaClipper3D(shapes, invert, FillMode);
			bounds = polygon.GetBounds();
			transform = transformation;
			boundsCenter = bounds.Center;
			boundsSize = bounds.Delta.GetLength();
			bool invertible;
			inverseTransform = transformation.GetInverse(out invertible);
			if (!invertible) {
				throw new ArgumentException(StringLookup.GetString(82350));
			}
		}

		/// <summary>
		/// Builds new clipper instances over this object's own shapes array, so the clone shares
		/// the polygon but not the clippers or the scratch buffers.
		/// </summary>
		private ProjectedPolygonClipper(ProjectedPolygonClipper x)
		{
			shapes[0] = x.shapes[0];
			shape = x.shape;
			clipper2D = new GarlaviaClipper2D(shapes, x.invert, FillMode);
			clipper3D = new GarlaviaClipper3D(shapes, x.invert, FillMode);
			invert = x.invert;
			bounds = new Bounds2D(x.bounds);
			boundsCenter = x.boundsCenter;
			boundsSize = x.boundsSize;
			transform = x.transform;
			inverseTransform = x.inverseTransform;
		}

		#endregion

		#region Properties

		public QUAVIRA.Math.Matrix4D InverseTransform
		{
			get {
				return inverseTransform;
			}
		}

		public QUAVIRA.Math.Matrix4D Transform
		{
			get {
				return transform;
			}
		}

		#endregion

		#region IClipper4D implementation

		public override bool IsInside(QUAVIRA.Math.Vector4D point)
		{
			Point2D projectedPoint;
			projectedPoint = inverseTransform.TransformToPoint2D(point);
			return (IsInsideShape(projectedPoint));
		}

		/// <summary>
		/// All eight box corners are projected because the inverse may rotate or skew the box, and
		/// then Min and Max alone would not give the 2D extent.
		/// </summary>
		public override InsideTestResult TryIsInside(Bounds3D
			bounds)
		{
			Point3D min;
			Point3D max;
			Bounds2D worldBounds;
			if (!bounds.Initialized) {
				return InsideTestResult.None;
			}
			worldBounds = new Bounds2D();
			min = bounds.Min;
			max = bounds.Max;
			worldBounds.Update(inverseTransform.TransformTo2D(min));
			worldBounds.Update(inverseTransform.TransformTo2D(new Point3D(min.X, min.Y, max.Z)));
			worldBounds.Update(inverseTransform.TransformTo2D(new Point3D(min.X, max.Y, min.Z)));
			worldBounds.Update(inverseTransform.TransformTo2D(new Point3D(min.X, max.Y, max.Z)));
			worldBounds.Update(inverseTransform.TransformTo2D(new Point3D(max.X, min.Y, min.Z)));
			worldBounds.Update(inverseTransform.TransformTo2D(new Point3D(max.X, min.Y, max.Z)));
			worldBounds.Update(inverseTransform.TransformTo2D(new Point3D(max.X, max.Y, min.Z)));
			worldBounds.Update(inverseTransform.TransformTo2D(max));
			// Overlapping rectangles can still miss the actual polygon, so this answer stays
			// conservative.
			if (worldBounds.Overlaps(this.bounds)) {
				// The bounds overlap the shape's bounds, so no decision can be made here.
				return InsideTestResult.BothSides;
			}
			if (!invert) {
				// No overlap, so the bounds lie outside the shape.
				return InsideTestResult.Outside;
			}
			// No overlap and the shape is inverted, so the bounds lie in the kept area.
			return InsideTestResult.Inside;
		}

		/// <summary>
		/// Returns the original segment unchanged, an empty result, or the 3D clip pieces mapped
		/// back to 4D.
		/// </summary>
		public override IList<Segment4D> Clip(Segment4D segment)
		{
			Point3D start;
			Point3D end;
			start = inverseTransform.TransformToPoint3D(segment.Start);
			end = inverseTransform.TransformToPoint3D(segment.End);
			// Both ends project to the same 2D point, for example (1,2,0) and (1,2,5), so the
			// segment runs along the projection and is either kept whole or dropped whole.
			if (start.X == end.X && start.Y == end.Y) {
				return IsInsideShape((Point2D) start) ? new Segment4D[] {segment} : SegmentsClippedAway4D;
			}
			Polyline3D segmentPolyline;
			segmentPolyline = new Polyline3D(2, false);
			segmentPolyline.Add(start);
			segmentPolyline.Add(end);
			polyline3DBuffer[0] = segmentPolyline;
			bool clipped;
			IList<Polyline3D> clippedPolylines;
			// The clipped flag is not used here, because emptiness of the result is checked
			// instead.
			clippedPolylines = clipper3D.Clip(polyline3DBuffer, out clipped);
			// If outside, return an empty collection; if inside, return the original polyline, but clipped at the shape borders.
			if (clippedPolylines.Count == 0) {
				return SegmentsClippedAway4D;
			}
			// Transform the intersected 3D polylines to 4D segments.
			IList<Segment4D> clippedSegments;
			clippedSegments = new List<Segment4D>(clippedPolylines.Count);
			foreach (Polyline3D clippedPolyline in clippedPolylines) {
				// A one-vertex result becomes a zero-length segment so that it is not lost.
				if (clippedPolyline.Count == 1) {
					QUAVIRA.Math.Vector4D vertex;
					vertex = transform.TransformTo4D(clippedPolyline[0]);
					clippedSegments.Add(new Segment4D(vertex, vertex));
				} else {
					if (clippedPolyline.Count == 2) {
						QUAVIRA.Math.Vector4D segmentStart;
						QUAVIRA.Math.Vector4D segmentEnd;
						segmentStart = transform.TransformTo4D(clippedPolyline[0]);
						segmentEnd = transform.TransformTo4D(clippedPolyline[1]);
						clippedSegments.Add(new Segment4D(segmentStart, segmentEnd));
					} else {
						// Presumably a polyline was created with collinear segments, just create segments without interpolation.
						QUAVIRA.Math.Vector4D previousVertex;
						QUAVIRA.Math.Vector4D vertex;
						previousVertex = transform.TransformTo4D(clippedPolyline[0]);
						for (int i = 1; i < clippedPolyline.Count; i++) {
							vertex = transform.TransformTo4D(clippedPolyline[i]);
							clippedSegments.Add(new Segment4D(previousVertex, vertex));
							previousVertex = vertex;
						}
					}
				}
			}
			return clippedSegments;
		}

		/// <summary>
		/// Takes one of three paths: edge-on planar, oblique planar, or general 3D clipping.
		/// </summary>
		public override IList<Polyline4D> Clip(Polyline4D polyline, bool simple, out bool clipped)
		{
			ClipResultHolder clipResult;
			clipResult = new ClipResultHolder();
			int nrOfVertices;
			nrOfVertices = polyline.Count;
			if (nrOfVertices == 0) {
				clipped = false;
				return PolylinesClippedAway4D;
			}
			// A single vertex is kept or dropped whole after a point test.
			if (nrOfVertices == 1) {
				bool pointInside;
				pointInside = IsInsideShape(inverseTransform.TransformToPoint2D(polyline[0]));
				clipped = !pointInside;
				return pointInside ? new Polyline4D[] {polyline} : PolylinesClippedAway4D;
			}

			clipResult.Result = PolylinesClippedAway4D;
			// The planar paths are tried only for simple polylines with at least three vertices.
			if (simple && polyline.Count > 2) {
				Plane3D? plane = GetPlane(polyline);
				if (plane.HasValue) {
					// A normal Z near zero in polygon space means the plane runs parallel to the
					// projection and appears as a line in 2D.
					Vector3D normal = inverseTransform.Transform(plane.Value.Normal);
					normal.Normalize();
					if (MathUtil.AreApproxEqual(normal.Z, 0d)) {
						// The plane is seen edge-on: clip its trace line against the shape, then clip the polyline between the end planes of each piece.
						Point3D planePoint = (Point3D) (plane.Value.Distance * plane.Value.Normal);
						Point2D planePoint2D = inverseTransform.TransformTo2D(planePoint);
						// The normal rotated by 90 degrees in the XY plane, giving the direction
						// of the plane's trace line.
						Vector2D direction = new Vector2D(normal.Y, -normal.X);
						// Slides the line center to the point nearest the bounds center; for
						// example planePoint2D (0,0), direction (1,0) and boundsCenter (3,4) give
						// offset 3 and lineCenter (3,0).
						double offset = Vector2D.DotProduct(boundsCenter - planePoint2D, direction);
						Point2D lineCenter = planePoint2D + offset * direction;
						Vector2D halfLine = boundsSize * direction;
						traceLine[0] = lineCenter - halfLine;
						traceLine[1] = lineCenter + halfLine;
						polyline2DBuffer[0] = traceLine;
						IList<Polyline2D> clippedLines = clipper2D.Clip(polyline2DBuffer, out clipped);
						if (clippedLines.Count == 0) {
							return PolylinesClippedAway4D;
						}
						clipResult.Result = new List<Polyline4D>();
						Vector3D direction3D = transform.TransformTo3D(direction);
						foreach (Polyline2D clippedLine in clippedLines) {
							if (clippedLine.Count == 2) {
								Point3D lineStart = transform.TransformTo3D(clippedLine[0]);
								Point3D lineEnd = transform.TransformTo3D(clippedLine[1]);
								// The callback is created once and reused for every piece; each
								// call appends into Result.
								if (clipResult.ResultCallback == null)
									clipResult.ResultCallback = new Action<Polyline4D>(clipResult.AddResult);
								// Two planes through the piece's end points, facing against and
								// along direction3D, bound the part of the polyline that lies over
								// this piece.
								new BlinnClipper4D(new BlinnClipper4D.ClipPlane[] {
									new BlinnClipper4D.ClipPlane(-direction3D, lineStart),
									new BlinnClipper4D.ClipPlane(direction3D, lineEnd)
								}).Clip(polyline, simple, clipResult.ResultCallback);
							}
						}
					} else {
						Polygon2D polygon;
						// The projected outline is clipped as a 2D polygon.
						polygon = new Polygon2D(polyline.Count);
						foreach (Vector4D vertex in polyline) {
							polygon.Add(inverseTransform.TransformTo2D(vertex));
						}
						polygonBuffer[0] = polygon;
						IList<Polygon2D> clippedPolygons = clipper2D.Clip(polygonBuffer, out clipped);
						if (clippedPolygons.Count == 0) {
							return PolylinesClippedAway4D;
						}
						// Map the clipped 2D polygons back onto the plane of the polyline.
						double inverseNormalZ = 1d / normal.Z;
						Point3D planePoint = (Point3D) (plane.Value.Normal * plane.Value.Distance);
						double planeDistance = Vector3D.DotProduct((Vector3D) inverseTransform.Transform(planePoint), normal);
						// Sends 2D (x,y) to z = (d - nx*x - ny*y)/nz, which lies on the plane; for
						// example normal (0,0,1) with d 2 gives z 2 everywhere.
						Matrix4D planeTransform = Transformation4D.GetCoordSystem(
							new Vector3D(1d, 0d, -normal.X * inverseNormalZ),
							new Vector3D(0d, 1d, -normal.Y * inverseNormalZ),
							Vector3D.Zero,
							new Point3D(0d, 0d, planeDistance * inverseNormalZ));
						// Combined so that clipped 2D vertices go straight to 4D in a single
						// transform.
						Matrix4D polygonTransform = transform * planeTransform;
						clipResult.Result = new List<Polyline4D>(clippedPolygons.Count);
						foreach (Polygon2D clippedPolygon in clippedPolygons) {
							clipResult.Result.Add(DxfUtil.TransformPolygonTo4D(clippedPolygon, polygonTransform));
						}
					}
				} else {
					// Collinear vertices give no plane, so the polyline is reported as clipped and
					// the empty result is returned.
					clipped = true;
				}
			} else {
				// The general path maps every vertex into polygon space, keeps Z, clips in 3D, and
				// maps the pieces back.
				Polyline3D translatedPolyline;
				translatedPolyline = new Polyline3D(polyline.Count, polyline.Closed);
				foreach (Vector4D vertex in polyline) {
					translatedPolyline.Add(inverseTransform.TransformToPoint3D(vertex));
				}
				polyline3DBuffer[0] = translatedPolyline;
				IList<Polyline3D> clippedPolylines = clipper3D.Clip(polyline3DBuffer, out clipped);
				if (clippedPolylines.Count == 0) {
					return PolylinesClippedAway4D;
				}
				clipResult.Result = new List<Polyline4D>(clippedPolylines.Count);
				foreach (Polyline3D item in clippedPolylines) {
					clipResult.Result.Add(DxfUtil.TransformPolylineTo4D(item, transform));
				}
			}
			return clipResult.Result;
		}
		#endregion

		#region Public methods

		/// <summary>
		/// Composes the given matrix with the current transform and recomputes the inverse; a
		/// singular result throws ArgumentException.
		/// </summary>
		public void PrependTransform(QUAVIRA.Math.Matrix4D transformation)
		{
			transform = transformation * transform;
			bool invertible;
			inverseTransform = transform.GetInverse(out invertible);
			if (!invertible) {
				throw new ArgumentException(StringLookup.GetString(82312));
			}
		}

		public IClipShape Clone()
		{
			return new ProjectedPolygonClipper(this);
		}
		#endregion


		#region Public static methods

		public static ProjectedPolygonClipper Create(QUAVIRA.Math.Matrix4D transformation, Polygon2D polygon, bool inside)
		{
			return new ProjectedPolygonClipper(transformation, polygon, inside);
		}
		#endregion


		#region Private static methods

		/// <summary>
		/// Returns the plane through vertex 0 that is spanned by vertex 1 and the first later
		/// vertex not collinear with them, or null.
		/// </summary>
		private static Plane3D? GetPlane(IList<Vector4D> polylineVertices)
		{
			int nrOFVertices;
			Point3D point0;
			Vector3D normal0;
			nrOFVertices = polylineVertices.Count;
			if (nrOFVertices < 3) {
				return null;
			}
			point0 = (Point3D) polylineVertices[0];
			normal0 = ((Point3D) polylineVertices[1]) - point0;
			for (int i = 2; i < nrOFVertices; i++) {
				Vector3D normal1;
				normal1 = ((Point3D) polylineVertices[i]) - point0;
				Vector3D normal2;
				normal2 = Vector3D.CrossProduct(normal0, normal1);
				// If vertex 1 equals vertex 0, then normal0 is zero, every cross product is zero,
				// and null is returned.
				if (!Vector3D.AreApproxEqual(normal2, Vector3D.Zero)) {
					normal2.Normalize();
					return new Plane3D(normal2, point0);
				}
			}
			return null;
		}
		#endregion


		#region Private methods
		/// <summary>
		/// The bounding box acts as a quick reject: points outside it get the invert value, and
		/// points on its edges go on to the full polygon test.
		/// </summary>
		private bool IsInsideShape(Point2D point)
		{
			Point2D begin;
			Point2D end;
			bool insideBounds;
			begin = bounds.Min;
			end = bounds.Max;
			insideBounds = !(begin.X > point.X || end.X < point.X || begin.Y > point.Y || end.Y < point.Y);
			if (!insideBounds) {
				return invert;
			}
			return invert ? !shape.IsInside(point) : shape.IsInside(point);
		}
		#endregion

		#region Nested type: ClipResultHolder

		/// <summary>
		/// Lets the BlinnClipper4D callback append to the list that Clip creates later, because the
		/// callback reads Result at the time it is called.
		/// </summary>
		private sealed class ClipResultHolder
		{
			public IList<Polyline4D> Result;
			public Action<Polyline4D> ResultCallback;
			internal void AddResult(Polyline4D item)
			{
				Result.Add(item);
			}
		}
		#endregion
	}
}
