/*
 * Models one segment of a variable-width polyline, either a circular arc band or a straight
 * tapered band, optionally extruded along the OCS Z axis by the polyline's Thickness. Each segment
 * can do four jobs: compute its own OCS bounds, grow a caller's DCS bounds, draw its outline, and
 * clip itself against the context's clipper. Drawing and clipping both go through the context's
 * dashed-line routines, which call three delegates for polygons, segments and shapes. The segment
 * helpers here carry out those callbacks, either flat or as base, top and vertical edges. While
 * clipping, two ref flags, allInside and allOutside, are combined from every callback. When the
 * dashed routine sets draw, the cached continuous path shape replaces the per-piece result. That
 * path is reached through GetOrCreateDrawable, and the context's LineType is switched to
 * continuous around that fallback and then restored.
 */
using System;
using System.Collections.Generic;

using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Drawing.Wireframe
{
	/// <summary>
	/// Abstract base drawing primitive in a <see cref="VariableWidthPolyline"/>.
	/// </summary>
	internal abstract class WireframeEntity
	{
		/// <summary>
		/// The integer is kept as segmentIndex and used only to ask the owning polyline for this
		/// segment's path in GetOrCreateDrawable.
		/// </summary>
		protected WireframeEntity(int type)
		{
			this.segmentIndex = type;
		}

		int segmentIndex;

		/// <summary>
		/// Sets Bounds from the segment's OCS geometry, including the extrusion.
		/// ArcEntity.ClipToFrustum calls it when Bounds is still null.
		/// </summary>
		public abstract void UpdateBounds(VariableWidthPolyline polyline, DrawableDrawContext context);

		public abstract void DrawOutline(VariableWidthPolyline polyline, DrawableDrawContext context, IDrawer2D drawer);

		/// <summary>
		/// matrix maps OCS points into the clipper's space. An entity that is wholly inside is
		/// added to insideEntities, while partial pieces go to clippedDrawables.
		/// </summary>
		public abstract QUAVIRA.Math.Geometry.InsideTestResult ClipToFrustum(VariableWidthPolyline polyline, DrawableDrawContext context, QUAVIRA.Math.Matrix4D matrix, IList<WireframeEntity> insideEntities, DrawableList clippedDrawables);

		/// <summary>
		/// Adds DCS points to a bounds object owned by the caller. Neither override below reads
		/// exact.
		/// </summary>
		public abstract void ExpandBounds(VariableWidthPolyline polyline, DrawableDrawContext context, QUAVIRA.Math.Bounds3D bounds, bool exact);

		/// <summary>
		/// Bounds in the model space coordinate system of the primitive.
		/// </summary>
		/// <value>
		/// The bounds.
		/// </value>
		public QUAVIRA.Math.IBounds3D Bounds
		{
			get { return bounds; }
			set { bounds = value; }
		}

		/// <summary>
		/// Null until UpdateBounds runs or a caller assigns it. Arc clipping tests for null before
		/// using it.
		/// </summary>
		QUAVIRA.Math.IBounds3D bounds;

		/// <summary>
		/// Builds the shape once from the polyline's path for segmentIndex and caches it. Every
		/// later call returns the same object, so a Thickness change after the first call does not
		/// switch between the flat and extruded shape types.
		/// </summary>
		public IDrawable GetOrCreateDrawable(DrawableDrawContext context, VariableWidthPolyline polyline)
		{
			if (drawable == null)
			{
				var path = polyline.GetSegmentPath(segmentIndex);
				// With Thickness 2, for example, the extruded shape gets ExtrusionVector (0, 0,
				// 2). With Thickness 0 a plain path shape is used.
				if (polyline.Thickness == 0)
				{
					drawable = new PathShape(path, false, true, false);
				}
				else
				{
					drawable = new PathShape.ExtrudedPathShape(path, false, true, false)
					{
						ExtrusionVector = polyline.Thickness * QUAVIRA.Math.Vector3D.ZAxis,
					};
				}
			}
			return drawable;
		}

		/// <summary>
		/// Cache for GetOrCreateDrawable. This class never resets it.
		/// </summary>
		IDrawable drawable;

		/// <summary>
		/// Clips the primitive to the clip volume. The clipped result is added to one of
		/// <paramref name="insideEntities"/> or <paramref name="clippedDrawables"/>, depending on the extent to which
		/// the primitive is inside the clip volume.
		/// </summary>
		/// <param name="context">
		/// The draw context.
		/// </param>
		/// <param name="polyline">
		/// The polyline the primitive belongs to.
		/// </param>
		/// <param name="insideEntities">
		/// List of visible <see cref="WireframeEntity"/>s.
		/// </param>
		/// <param name="clippedDrawables">
		/// List of clipped <see cref="IDrawable"/>s.
		/// </param>
		/// <returns>
		/// Whether the primitive was totally inside (<c>Inside</c>), partially inside
		/// (<c>BothSides</c>), or totally outside (<c>Outside</c>) of the clip volume.
		/// </returns>
		protected InsideTestResult ClipAndCollect(DrawableDrawContext context, VariableWidthPolyline polyline, IList<WireframeEntity> insideEntities, DrawableList clippedDrawables)
		{
			// Fallback used when the dashed clipping path sets draw. It clips the whole cached
			// path instead of the dashed pieces.
			var shape = GetOrCreateDrawable(context, polyline);
			var lineType = context.LineType;
			// The cached path is clipped as a continuous line. Otherwise the caller's dashed line
			// type would apply a second time. The original value is restored before returning.
			context.LineType = context.Model.ContinuousLineType;
			IDrawable clipped;
			// clipped is used only for BothSides. An Outside result adds nothing to either list.
			var r = shape.Clip(context, out clipped);
			switch (r)
			{
				case QUAVIRA.Math.Geometry.InsideTestResult.Inside:
					insideEntities.Add(this);
					break;
				case QUAVIRA.Math.Geometry.InsideTestResult.BothSides:
					clippedDrawables.Add(clipped);
					break;
			}
			context.LineType = lineType;
			return r;
		}

		/// <summary>
		/// Same save, switch and restore of LineType as ClipAndCollect. It draws the whole cached
		/// path as a solid line when the dashed routine asks for the fallback.
		/// </summary>
		protected void DrawWithContinuousLine(DrawableDrawContext context, VariableWidthPolyline polyline, IDrawer2D drawer)
		{
			var shape = GetOrCreateDrawable(context, polyline);
			var lineType = context.LineType;
			context.LineType = context.Model.ContinuousLineType;
			shape.Draw(context, drawer);
			context.LineType = lineType;
		}

		/// <summary>
		/// Clip and draw polygon with world data.
		/// </summary>
		protected void ClipPolylinePoints(DrawableDrawContext context, QUAVIRA.Math.Geometry.IClipper3D clipper, QUAVIRA.Math.Matrix4D matrix, QUAVIRA.Math.Matrix4D extrudedMatrix, IList<QUAVIRA.Math.Point2D> points, DrawableList output, ref bool allInside, ref bool allOutside)
		{
			// An extruded polygon is clipped as its base face and its top face, then as one
			// vertical edge per vertex. A quad of 4 points, for example, yields 2 polygon clips
			// and 4 segment clips, all feeding the same flags.
			ClipPolygonToDrawables(context, matrix, clipper, points, output, ref allInside, ref allOutside);
			ClipPolygonToDrawables(context, extrudedMatrix, clipper, points, output, ref allInside, ref allOutside);
			for (int i = 0; i < points.Count; i++)
			{
				var point = points[i];
				ClipSegment3D(context, clipper, matrix.TransformTo3D(point), extrudedMatrix.TransformTo3D(point), output, ref allInside, ref allOutside);
			}
		}

		/// <summary>
		/// Clip and draw extruded corner segments with world input.
		/// </summary>
		protected void ClipRectangleEdges(DrawableDrawContext context, QUAVIRA.Math.Geometry.IClipper3D clipper, QUAVIRA.Math.Matrix4D matrix, QUAVIRA.Math.Matrix4D extrudedMatrix, QUAVIRA.Math.Point2D start, QUAVIRA.Math.Point2D end, DrawableList output, ref bool allInside, ref bool allOutside)
		{
			// These are the four edges of one extruded side wall: the bottom edge, the top edge
			// and the two verticals joining their ends.
			var bottomStart = matrix.TransformTo3D(start);
			var bottomEnd = matrix.TransformTo3D(end);
			var topStart = extrudedMatrix.TransformTo3D(start);
			var topEnd = extrudedMatrix.TransformTo3D(end);
			ClipSegment3D(context, clipper, bottomStart, bottomEnd, output, ref allInside, ref allOutside);
			ClipSegment3D(context, clipper, topStart, topEnd, output, ref allInside, ref allOutside);
			ClipSegment3D(context, clipper, bottomStart, topStart, output, ref allInside, ref allOutside);
			ClipSegment3D(context, clipper, bottomEnd, topEnd, output, ref allInside, ref allOutside);
		}

		/// <summary>
		/// Clip and draw extruded shape with world input.
		/// </summary>
		protected static void CollectFilledItems(DrawableDrawContext context, QUAVIRA.Math.Geometry.IClipper3D clipper, int depthOffset, QUAVIRA.Math.Matrix4D matrix, QUAVIRA.Math.Vector3D extrusion, ShapeDrawable shape, ref bool allInside, ref bool allOutside, DrawableList output)
		{
			// Each clipped item from the shape becomes a drawable at depthOffset and is appended
			// to output. RenderClippedOffset updates the flags.
			shape.RenderClippedOffset(context, matrix, extrusion, clipper, item => output.Add(item.ToDrawable(depthOffset)), ref allInside, ref allOutside);
		}

		/// <summary>
		/// Clip and draw polygon in OCS coordinates.
		/// </summary>
		protected void ClipPolygonToDrawables(DrawableDrawContext context, QUAVIRA.Math.Matrix4D matrix, QUAVIRA.Math.Geometry.IClipper3D clipper, IList<QUAVIRA.Math.Point2D> points, DrawableList output, ref bool allInside, ref bool allOutside)
		{
			bool isClipped;
			// The OCS points are lifted to 3D through matrix before clipping.
			QUAVIRA.Math.Geometry.Polygon3D polygon = new QUAVIRA.Math.Geometry.Polygon3D(matrix, points);
			int depthOffset = context.ContextState.ContextCsDepthOffset;
			// If isClipped is false, the polygon was untouched and is emitted whole, and only
			// allOutside is cleared. If isClipped is true with no pieces, the polygon lies wholly
			// outside. If isClipped is true with pieces, it is partial.
			var clippedPolygons = clipper.ClipPolygon(polygon, out isClipped);
			if (isClipped)
			{
				foreach (IList<QUAVIRA.Math.Point3D> clippedPolygon in clippedPolygons)
				{
					output.Add(new PolygonDrawable(clippedPolygon, depthOffset));
				}
				// Any clipping clears allInside, even when no piece survives. allOutside is
				// cleared only when something remains.
				allInside = false;
				if (clippedPolygons.Count > 0)
				{
					allOutside = false;
				}
			}
			else
			{
				output.Add(new PolygonDrawable(polygon, depthOffset));
				allOutside = false;
			}
		}

		/// <summary>
		/// Clip and draw two corner segments in OCS coordinates.
		/// </summary>
		protected void ClipSegment2D(DrawableDrawContext context, QUAVIRA.Math.Matrix4D matrix, QUAVIRA.Math.Geometry.IClipper3D clipper, QUAVIRA.Math.Point2D start, QUAVIRA.Math.Point2D end, DrawableList output, ref bool allInside, ref bool allOutside)
		{
			// The two OCS endpoints are lifted through matrix into a two-point polyline. From
			// there the logic matches ClipSegment3D.
			var segment = new Polyline3D(new Point3D[] { matrix.TransformTo3D(start), matrix.TransformTo3D(end) });
			int depthOffset = context.ContextState.ContextCsDepthOffset;
			// Inside emits the original two points as one segment. BothSides emits each surviving
			// piece through CreateDrawable. Outside emits nothing and only clears allInside.
			var result = clipper.Clip(segment, out var clippedSegments);
			switch (result)
			{
				case InsideTestResult.Inside:
					output.Add(new GeometryDrawable.SegmentDrawable(depthOffset, segment[0], segment[1]));
					allOutside = false;
					break;
				case InsideTestResult.BothSides:
					foreach (var clippedSegment in clippedSegments)
					{
						output.Add(GeometryDrawable.CreateDrawable(depthOffset, clippedSegment));
					}
					allInside = false;
					allOutside = false;
					break;
				case InsideTestResult.Outside:
					allInside = false;
					break;
			}
		}

		/// <summary>
		/// Clip and draw two corner segments in DCS coordinates.
		/// </summary>
		protected void ClipSegment3D(DrawableDrawContext context, QUAVIRA.Math.Geometry.IClipper3D clipper, QUAVIRA.Math.Point3D start, QUAVIRA.Math.Point3D end, DrawableList output, ref bool allInside, ref bool allOutside)
		{
			// The endpoints are already in the clipper's space, so no transform is applied.
			var segment = new Polyline3D(new Point3D[] { start, end });
			int depthOffset = context.ContextState.ContextCsDepthOffset;
			// Flag handling is identical to ClipSegment2D: Inside clears allOutside, Outside
			// clears allInside, and BothSides clears both.
			var result = clipper.Clip(segment, out var clippedSegments);
			switch (result)
			{
				case InsideTestResult.Inside:
					output.Add(new GeometryDrawable.SegmentDrawable(depthOffset, segment[0], segment[1]));
					allOutside = false;
					break;
				case InsideTestResult.BothSides:
					foreach (var clippedSegment in clippedSegments)
					{
						output.Add(GeometryDrawable.CreateDrawable(depthOffset, clippedSegment));
					}
					allInside = false;
					allOutside = false;
					break;
				case InsideTestResult.Outside:
					allInside = false;
					break;
			}
		}

		/// <summary>
		/// The caller's list is overwritten with DCS points before filling, so the delegate's
		/// buffer no longer holds OCS points afterwards.
		/// </summary>
		static void FillTransformed(IDrawer2D drawer, QUAVIRA.Math.Matrix4D matrix, IList<QUAVIRA.Math.Point2D> points)
		{
			TransformPoints(matrix, points);
			drawer.FillLines(points);
		}

		/// <summary>
		/// Fills an extruded polygon as a base face and a top face, joined by one line per vertex.
		/// points is overwritten with the base DCS points, and the top points are collected in a
		/// buffer from the context.
		/// </summary>
		static void FillExtruded(DrawableDrawContext context, IDrawer2D drawer, QUAVIRA.Math.Matrix4D matrix, IList<QUAVIRA.Math.Point2D> points, QUAVIRA.Math.Vector4D offset)
		{
			var offsetPoints = context.GetPoints2DBuffer();
			for (int i = 0, count = points.Count; i < count; i++)
			{
				// The offset is added to the 4D transform result before reducing to 2D. This way
				// each top point comes from the same transformed coordinates as its base point.
				var point4 = matrix.TransformTo4D(points[i]);
				var point = point4.ToPoint2D();
				points[i] = point;
				var offsetPoint4 = point4 + offset;
				var offsetPoint = offsetPoint4.ToPoint2D();
				drawer.DrawLine(point, offsetPoint);
				offsetPoints.Add(offsetPoint);
			}
			drawer.FillLines(points);
			drawer.FillLines(offsetPoints);
		}

		/// <summary>
		/// Draws an extruded segment with the 2D drawer.
		/// </summary>
		protected void DrawOffsetLine(DrawableDrawContext context, IDrawer2D drawer, QUAVIRA.Math.Matrix4D matrix, QUAVIRA.Math.Vector4D offset, QUAVIRA.Math.Point2D start, QUAVIRA.Math.Point2D end)
		{
			// Draws the outline of one extruded wall: base edge, top edge and two connectors. Each
			// top point is the 4D base point plus offset, reduced to 2D.
			var start4 = matrix.TransformTo4D(start);
			var end4 = matrix.TransformTo4D(end);
			var offsetStart4 = start4 + offset;
			var offsetEnd4 = end4 + offset;
			var bottomStart = start4.ToPoint2D();
			var bottomEnd = end4.ToPoint2D();
			var topStart = offsetStart4.ToPoint2D();
			var topEnd = offsetEnd4.ToPoint2D();
			drawer.DrawLine(bottomStart, bottomEnd);
			drawer.DrawLine(topStart, topEnd);
			drawer.DrawLine(bottomStart, topStart);
			drawer.DrawLine(topEnd, bottomEnd);
		}

		/// <summary>
		/// Updates <paramref name="bounds"/> with <paramref name="worldPoints"/> and, if the polyline
		/// has a thickness, with the points moved by <see cref="VariableWidthPolyline.Thickness"/>
		/// in Z direction. The moved points are written over the input points.
		/// </summary>
		protected static void UpdateBoundsWithCoords(VariableWidthPolyline polyline, QUAVIRA.Math.Bounds3D bounds, QUAVIRA.Math.Matrix4D matrix, IList<Point3D> worldPoints)
		{
			// The unshifted points go in first. If there is a thickness, every point is then moved
			// by the transformed extrusion and added again. With an identity matrix and Thickness
			// 3, the point (1,2,0) also contributes (1,2,3).
			bounds.Update(worldPoints);
			if (polyline.Thickness != 0)
			{
				// The OCS vector (0, 0, Thickness) is mapped by the same matrix as the points, so
				// the shift is in the points' own coordinate system.
				var extrusion = matrix.Transform(polyline.Thickness * QUAVIRA.Math.Vector3D.ZAxis);
				for (int i = 0; i < worldPoints.Count; i++)
				{
					worldPoints[i] = worldPoints[i] + extrusion;
				}
				bounds.Update(worldPoints);
			}
		}

		/// <summary>
		/// Transforms input <paramref name="points"/> of 2D (OCS) points
		/// into 2D (DCS/NCS) using
		/// matrix <paramref name="matrix"/>. The transformed vertices are
		/// written over the input vertices.
		/// </summary>
		/// <param name="matrix">2D matrix.</param>
		/// <param name="points">List of 2D points.</param>
		protected static void TransformPoints(QUAVIRA.Math.Matrix4D matrix, IList<Point2D> points)
		{
			// Each entry is replaced in place, so the caller's list holds the transformed points
			// afterwards.
			for (int i = 0; i < points.Count; i++)
			{
				points[i] = matrix.Transform(points[i]);
			}
		}

		/// <summary>
		/// Represents a drawing primitive that's a circle or circular arc.
		/// </summary>
		internal class ArcEntity : QUAVIRA.Cad.Drawing.Wireframe.WireframeEntity
		{
			public ArcEntity(int type) : base(type) { }

			/// <summary>
			/// Center in OCS. When Radius is 0, every method below treats the arc as this single
			/// point.
			/// </summary>
			public QUAVIRA.Math.Point2D Center
			{
				get { return center; }
				set { center = value; }
			}

			QUAVIRA.Math.Point2D center;

			/// <summary>
			/// Start angle in OCS.
			/// </summary>
			/// <value>
			/// The start angle.
			/// </value>
			public double StartAngle
			{
				get { return startAngle; }
				set { startAngle = value; }
			}

			double startAngle;

			/// <summary>
			/// End angle in OCS.
			/// </summary>
			/// <value>
			/// The end angle.
			/// </value>
			public double EndAngle
			{
				get { return endAngle; }
				set { endAngle = value; }
			}

			double endAngle;

			/// <summary>
			/// Radius.
			/// </summary>
			/// <value>
			/// The radius.
			/// </value>
			public double Radius
			{
				get { return radius; }
				set { radius = value; }
			}

			double radius;

			/// <summary>
			/// Start width.
			/// </summary>
			/// <value>
			/// The start width.
			/// </value>
			public double StartWidth
			{
				get { return startWidth; }
				set { startWidth = value; }
			}

			double startWidth;

			/// <summary>
			/// End width.
			/// </summary>
			/// <value>
			/// The end width.
			/// </value>
			public double EndWidth
			{
				get { return endWidth; }
				set { endWidth = value; }
			}
			double endWidth;

			public override void UpdateBounds(VariableWidthPolyline polyline, DrawableDrawContext context)
			{
				// A zero-radius arc has a point for bounds, or a vertical segment of length
				// Thickness when extruded.
				if (Radius == 0)
				{
					if (polyline.Thickness == 0)
					{
						Bounds = (QUAVIRA.Math.Point3D)Center;
					}
					else
					{
						var extrusion = polyline.Thickness * QUAVIRA.Math.Vector3D.ZAxis;
						Bounds = new QUAVIRA.Math.Geometry.Segment3D((QUAVIRA.Math.Point3D)Center, (QUAVIRA.Math.Point3D)Center + extrusion);
					}
					return;
				}

				// The widest width is used on the whole arc so the band fits. With Radius 10 and
				// widths 2 and 4, r is 4, giving an outer radius ro of 12 and an inner radius ri
				// of 8.
				double r = System.Math.Max(StartWidth, EndWidth);
				var ro = Radius + 0.5 * r;
				var ri = Radius - 0.5 * r;
				double ea = EndAngle;
				// The end angle is unwrapped so the sweep runs counterclockwise from StartAngle.
				// For example, start 3π/2 and end π/2 become end 5π/2, giving a sweep of π.
				if (ea < StartAngle)
				{
					ea += 2 * System.Math.PI;
				}
				double sweep = ea - StartAngle;
				// The rectangle is aligned with midDir, which points at the middle of the arc, and
				// perpDir, which is midDir turned by -90°. Its origin is Center + minX·perpDir +
				// minY·midDir.
				var midDir = QUAVIRA.Math.Vector2D.FromAngle(StartAngle + 0.5 * sweep);
				var perpDir = new QUAVIRA.Math.Vector2D(midDir.Y, -midDir.X);
				var startDir = QUAVIRA.Math.Vector2D.FromAngle(StartAngle);
				var innerStart = startDir * ri;
				var outerStart = startDir * ro;
				QUAVIRA.Math.Geometry.OrientedRectangle3D orientedRect;
				// Past a half turn the arc reaches both sides, so the width is the full outer
				// diameter 2·ro. The near edge sits at ro·cos(sweep/2), which is negative. For
				// sweep 3π/2 that is about -0.707·ro.
				if (sweep > System.Math.PI)
				{
					double halfWidth = ro;
					double minX = -halfWidth;
					double minY = QUAVIRA.Math.Vector2D.DotProduct(midDir, outerStart);
					double maxY = ro;
					orientedRect = new QUAVIRA.Math.Geometry.OrientedRectangle3D(
						(QUAVIRA.Math.Point3D)(Center + minX * perpDir + minY * midDir),
						(QUAVIRA.Math.Vector3D)(2 * halfWidth * perpDir),
						(QUAVIRA.Math.Vector3D)((maxY - minY) * midDir));
				}
				else
				{
					// Up to a half turn, the half width is ro·|sin(sweep/2)| and the near edge is
					// ri·cos(sweep/2). For sweep π/2 with ro 12 and ri 8, that gives a half width
					// of about 8.49, minY of about 5.66 and maxY of 12.
					double halfWidth = System.Math.Abs(QUAVIRA.Math.Vector2D.DotProduct(perpDir, outerStart));
					double minX = -halfWidth;
					double minY = QUAVIRA.Math.Vector2D.DotProduct(midDir, innerStart);
					double maxY = ro;
					orientedRect = new QUAVIRA.Math.Geometry.OrientedRectangle3D(
						(QUAVIRA.Math.Point3D)(Center + minX * perpDir + minY * midDir),
						(QUAVIRA.Math.Vector3D)(2 * halfWidth * perpDir),
						(QUAVIRA.Math.Vector3D)((maxY - minY) * midDir));
				}
				// With a thickness, the rectangle becomes a box whose third axis is the OCS
				// extrusion vector.
				if (polyline.Thickness == 0)
				{
					Bounds = orientedRect;
				}
				else
				{
					var extrusion = polyline.Thickness * QUAVIRA.Math.Vector3D.ZAxis;
					Bounds = new QUAVIRA.Math.Geometry.OrientedBox3D(orientedRect.Origin, orientedRect.XAxis, orientedRect.YAxis, extrusion);
				}
			}

			public override void DrawOutline(VariableWidthPolyline polyline, DrawableDrawContext context, IDrawer2D drawer)
			{
				// A zero-radius arc draws nothing here.
				if (Radius != 0)
				{
					// The three delegates receive OCS geometry from DrawDashedArc and map it to DCS
					// themselves.
					var ocsToDcs = context.CurrentCoordSystem.OcsToDcs;
					bool draw;
					if (polyline.Thickness == 0)
					{
						Action<IList<Point2D>> fillLines = delegate (IList<Point2D> points)
						{
							FillTransformed(drawer, ocsToDcs, points);
						};
						Action<QUAVIRA.Math.Point2D, QUAVIRA.Math.Point2D> drawSegment = delegate (QUAVIRA.Math.Point2D from, QUAVIRA.Math.Point2D to)
						{
							drawer.DrawLine(ocsToDcs.Transform(from), ocsToDcs.Transform(to));
						};
						Action<ShapeDrawable, int> drawShape = delegate (ShapeDrawable shape, int index)
						{
							shape.Draw(context, drawer);
						};
						// DrawDashedArc applies the current line type to the arc band and calls
						// the delegates for each piece.
						context.PendingState.DrawDashedArc(context, fillLines, drawSegment, drawShape, Center, StartAngle, EndAngle, false, Radius, StartWidth, EndWidth, context.LineType, out draw);
					}
					else
					{
						// The thickness vector is mapped once into 4D DCS. FillExtruded and
						// DrawOffsetLine then add it to each transformed point to reach the top.
						var offset = ocsToDcs.TransformTo4D(polyline.Thickness * QUAVIRA.Math.Vector3D.ZAxis);
						Action<IList<Point2D>> fillLines = delegate (IList<Point2D> points)
						{
							FillExtruded(context, drawer, ocsToDcs, points, offset);
						};
						Action<QUAVIRA.Math.Point2D, QUAVIRA.Math.Point2D> drawSegment = delegate (QUAVIRA.Math.Point2D from, QUAVIRA.Math.Point2D to)
						{
							DrawOffsetLine(context, drawer, ocsToDcs, offset, from, to);
						};
						Action<ShapeDrawable, int> drawShape = delegate (ShapeDrawable shape, int index)
						{
							// Shapes are not passed through ocsToDcs here. They are drawn with the
							// raw Thickness instead.
							shape.DrawWithOffset(context, polyline.Thickness, drawer);
						};
						context.PendingState.DrawDashedArc(context, fillLines, drawSegment, drawShape, Center, StartAngle, EndAngle, false, Radius, StartWidth, EndWidth, context.LineType, out draw);
					}
					// When draw is true after DrawDashedArc, the outline is also drawn from the fallback
					// path with a continuous line.
					if (draw)
					{
						DrawWithContinuousLine(context, polyline, drawer);
					}
				}
			}

			public override void ExpandBounds(VariableWidthPolyline polyline, DrawableDrawContext context, QUAVIRA.Math.Bounds3D bounds, bool exact)
			{
				// The bounds points are the inner edge at both end angles plus samples of the
				// outer edge. The width along the outer edge grows linearly from StartWidth to
				// EndWidth.
				var ocsToDcs = context.CurrentCoordSystem.OcsToDcs;
				var points = context.GetPoints3DBuffer();
				if (Radius == 0)
				{
					points.Add(ocsToDcs.TransformTo3D(Center));
				}
				else
				{
					points.Add(ocsToDcs.TransformTo3D(Center
						+ QUAVIRA.Math.Vector2D.FromAngle(StartAngle) * (Radius - 0.5 * StartWidth)
						));
					points.Add(ocsToDcs.TransformTo3D(Center
						+ QUAVIRA.Math.Vector2D.FromAngle(EndAngle) * (Radius - 0.5 * EndWidth)
						));
					// The end angle is unwrapped in the same way as in UpdateBounds, so the
					// samples follow the counterclockwise sweep.
					double end = EndAngle;
					if (end < StartAngle)
					{
						end += 2 * System.Math.PI;
					}
					double sweep = end - StartAngle;
					int maxSteps = 30;
					// Number of steps we would need for a full arc.
					int steps = (int)System.Math.Ceiling(maxSteps * sweep / (2 * System.Math.PI));
					if (steps > maxSteps)
					{
						steps = 30;
					}
					double width = StartWidth;
					double widthStep = (EndWidth - StartWidth) / steps;
					double angle = StartAngle;
					double angleStep = sweep / steps;
					// The loop includes i == steps, so both arc ends are sampled on the outer
					// edge.
					for (int i = 0; i <= steps; i++)
					{
						points.Add(ocsToDcs.TransformTo3D(
							Center
							+ (Radius + 0.5 * width) * QUAVIRA.Math.Vector2D.FromAngle(angle)
							));
						width += widthStep;
						angle += angleStep;
					}
				}
				// All points are in DCS. UpdateBoundsWithCoords adds extruded copies when there is
				// a thickness.
				WireframeEntity.UpdateBoundsWithCoords(polyline, bounds, ocsToDcs, points);
			}

			public override QUAVIRA.Math.Geometry.InsideTestResult ClipToFrustum(VariableWidthPolyline polyline, DrawableDrawContext context, QUAVIRA.Math.Matrix4D matrix, IList<WireframeEntity> insideEntities, DrawableList clippedDrawables)
			{
				var clipper = context.ContextState.Clipper;

				if (Radius != 0)
				{
					// Bounds is computed lazily, and only this arc path reads it.
					if (Bounds == null)
					{
						UpdateBounds(polyline, context);
					}
					bool mayIntersect;
					if (polyline.Thickness == 0)
					{
						// For flat arcs the OCS bounds rectangle is a cheap pre-test. Its corners
						// drop Z and are clipped as a 2D polygon through matrix.
						var points = Bounds.GetCorners();
						var poly = new List<QUAVIRA.Math.Point2D>(points.Count);
						var bounds = new Bounds2D();
						foreach (Point3D point in points)
						{
							var ocsPoint = (QUAVIRA.Math.Point2D)point;
							poly.Add(ocsPoint);
							bounds.Update(ocsPoint);
						}
						bool isClipped;
						IList<IList<QUAVIRA.Math.Point2D>> clippedPolys = clipper.ClipPolygon(poly, bounds, matrix, out isClipped);
						// If the rectangle was clipped away entirely, the arc is Outside. If the
						// rectangle was not clipped at all, it lies wholly inside, and the entity
						// is kept without any per-piece work.
						if (isClipped && clippedPolys.Count == 0)
						{
							return InsideTestResult.Outside;
						}
						else
						{
							mayIntersect = isClipped;
						}
					}
					else
					{
						// Extruded arcs skip the pre-test and are always clipped piece by piece.
						mayIntersect = true;
					}
					if (mayIntersect)
					{
						// Arc bounding box is even partially inside.
						var allInside = true;
						var allOutside = true;
						var depthOffset = context.ContextState.ContextCsDepthOffset;
						// Pieces are gathered here first. They are handed on only if the combined
						// result is BothSides.
						var output = new DrawableList(depthOffset);
						InsideTestResult r;
						bool draw;
						if (polyline.Thickness == 0)
						{
							Action<IList<Point2D>> clipPolygon = delegate (IList<Point2D> polygon)
							{
								ClipPolygonToDrawables(context, matrix, clipper, polygon, output, ref allInside, ref allOutside);
							};
							Action<QUAVIRA.Math.Point2D, QUAVIRA.Math.Point2D> clipSegment = delegate (QUAVIRA.Math.Point2D from, QUAVIRA.Math.Point2D to)
							{
								ClipSegment2D(context, matrix, clipper, from, to, output, ref allInside, ref allOutside);
							};
							Action<ShapeDrawable, int> clipShape = delegate (ShapeDrawable shape, int index)
							{
								shape.RenderClipped(context, matrix, clipper, item => output.Add(item.ToDrawable(depthOffset)), ref allInside, ref allOutside);
							};
							context.PendingState.DrawDashedArc(context, clipPolygon, clipSegment, clipShape, Center, StartAngle, EndAngle, false, Radius, StartWidth, EndWidth, context.LineType, out draw);
						}
						else
						{
							var extrusion = polyline.Thickness * QUAVIRA.Math.Vector3D.ZAxis;
							// Translating by the extrusion before applying matrix maps each OCS
							// point to its top copy. worldExtrusion is the same offset in the
							// clipper's space, for the shape callbacks.
							var extrudedMatrix = matrix * QUAVIRA.Math.Transformation4D.Translation(extrusion);
							var worldExtrusion = matrix.Transform(extrusion);

							Action<IList<Point2D>> clipPolygon = delegate (IList<Point2D> polygon)
							{
								ClipPolylinePoints(context, clipper, matrix, extrudedMatrix, polygon, output, ref allInside, ref allOutside);
							};
							Action<QUAVIRA.Math.Point2D, QUAVIRA.Math.Point2D> clipSegment = delegate (QUAVIRA.Math.Point2D from, QUAVIRA.Math.Point2D to)
							{
								ClipRectangleEdges(context, clipper, matrix, extrudedMatrix, from, to, output, ref allInside, ref allOutside);
							};
							Action<ShapeDrawable, int> clipShape = delegate (ShapeDrawable shape, int index)
							{
								CollectFilledItems(context, clipper, depthOffset, matrix, worldExtrusion, shape, ref allInside, ref allOutside, output);
							};
							context.PendingState.DrawDashedArc(context, clipPolygon, clipSegment, clipShape, Center, StartAngle, EndAngle, false, Radius, StartWidth, EndWidth, context.LineType, out draw);
						}
						// When draw is set, the whole cached path is clipped instead, and the
						// pieces gathered in output are not used.
						if (draw)
						{
							r = ClipAndCollect(context, polyline, insideEntities, clippedDrawables);
						}
						else
						{
							// Every callback has updated allInside and allOutside through the
							// closures, and ClipHelper turns the pair into one result.
							r = ClipHelper.ToInsideTestResult(allInside, allOutside);
							switch (r)
							{
								case InsideTestResult.Inside:
									insideEntities.Add(this);
									break;
								case InsideTestResult.BothSides:
									// Partial pieces are handed over only for BothSides. A fully
									// inside arc is kept as this entity and redrawn later, and a
									// Disjoint arc adds nothing.
									clippedDrawables.AddRange(output);
									break;
							}
						}
						return r;
					}
					else
					{
						insideEntities.Add(this);
						return InsideTestResult.Inside;
					}
				}
				else
				{
					// A zero-radius arc is tested as its center point only. If the point is
					// outside, BothSides is returned but nothing is added to either list.
					if (clipper.IsInside(matrix.TransformTo3D(Center)))
					{
						insideEntities.Add(this);
						return InsideTestResult.Inside;
					}
					else
					{
						return InsideTestResult.BothSides;
					}
				}
			}
		}

		/// <summary>
		/// A <see cref="WireframeEntity"/> representing a rectangle or line segment.
		/// </summary>
		internal class LineEntity : QUAVIRA.Cad.Drawing.Wireframe.WireframeEntity
		{
			/// <summary>
			/// Like ArcEntity, the integer is passed on as the segment index of this piece.
			/// </summary>
			public LineEntity(int type) : base(type) { }

			/// <summary>
			/// First corner in OCS coordinates.
			/// </summary>
			/// <value>
			/// The first corner.
			/// </value>
			public QUAVIRA.Math.Point2D StartPoint
			{
				get { return startPoint; }
				set { startPoint = value; }
			}

			QUAVIRA.Math.Point2D startPoint;

			/// <summary>
			/// Second corner in OCS coordinates.
			/// </summary>
			/// <value>
			/// The second corner.
			/// </value>
			public QUAVIRA.Math.Point2D EndPoint
			{
				get { return endPoint; }
				set { endPoint = value; }
			}

			QUAVIRA.Math.Point2D endPoint;

			/// <summary>
			/// Start width.
			/// </summary>
			/// <value>
			/// The start width.
			/// </value>
			public double StartWidth
			{
				get { return startWidth; }
				set { startWidth = value; }
			}

			double startWidth;

			/// <summary>
			/// End width.
			/// </summary>
			/// <value>
			/// The end width.
			/// </value>
			public double EndWidth
			{
				get { return endWidth; }
				set { endWidth = value; }
			}

			double endWidth;

			public override void UpdateBounds(VariableWidthPolyline polyline, DrawableDrawContext context)
			{
				// When direction is zero the line is a single point, and it gets point or
				// vertical-segment bounds like a zero-radius arc.
				var direction = endPoint - startPoint;
				if (direction != QUAVIRA.Math.Vector2D.Zero)
				{
					var unit = direction.GetUnit();
					// normal is the unit left perpendicular of the line.
					var normal = new QUAVIRA.Math.Vector2D(-unit.Y, unit.X);
					// The widest width is centred on the line. For start (0,0), end (4,0) and
					// widths 1 and 3, the origin is (0,-1.5) and the axes are (4,0) and (0,3).
					double r = System.Math.Max(StartWidth, EndWidth);
					var widthVector = normal * r;
					var orientedRect = new QUAVIRA.Math.Geometry.OrientedRectangle3D(
						(QUAVIRA.Math.Point3D)(startPoint - 0.5 * widthVector),
						(QUAVIRA.Math.Vector3D)direction,
						(QUAVIRA.Math.Vector3D)widthVector
						);
					if (polyline.Thickness == 0)
					{
						Bounds = orientedRect;
						return;
					}
					else
					{
						// With a thickness, the rectangle becomes a box whose third axis is the
						// OCS extrusion vector.
						var extrusion = polyline.Thickness * QUAVIRA.Math.Vector3D.ZAxis;
						Bounds = new QUAVIRA.Math.Geometry.OrientedBox3D(orientedRect.Origin, orientedRect.XAxis, orientedRect.YAxis, extrusion);
					}
				}
				else
				{
					if (polyline.Thickness == 0)
					{
						Bounds = (QUAVIRA.Math.Point3D)startPoint;
					}
					else
					{
						var extrusion = polyline.Thickness * QUAVIRA.Math.Vector3D.ZAxis;
						Bounds = new QUAVIRA.Math.Geometry.Segment3D((QUAVIRA.Math.Point3D)startPoint, (QUAVIRA.Math.Point3D)startPoint + extrusion);
					}
				}
			}

			public override void DrawOutline(VariableWidthPolyline polyline, DrawableDrawContext context, IDrawer2D drawer)
			{
				// A zero-length line draws nothing here.
				if (startPoint != endPoint)
				{
					var ocsToDcs = context.CurrentCoordSystem.OcsToDcs;
					bool draw;
					if (polyline.Thickness == 0)
					{
						Action<IList<Point2D>> fillLines = delegate (IList<Point2D> points)
						{
							FillTransformed(drawer, ocsToDcs, points);
						};
						Action<QUAVIRA.Math.Point2D, QUAVIRA.Math.Point2D> drawSegment = delegate (QUAVIRA.Math.Point2D from, QUAVIRA.Math.Point2D to)
						{
							drawer.DrawLine(ocsToDcs.Transform(from), ocsToDcs.Transform(to));
						};
						Action<ShapeDrawable, int> drawShape = delegate (ShapeDrawable shape, int index)
						{
							shape.Draw(context, drawer);
						};
						// DrawDashedLine2D calls the delegates with OCS geometry for the band between the two
						// points and sets draw when the fallback path is also needed.
						context.PendingState.DrawDashedLine2D(context, fillLines, drawSegment, drawShape, startPoint, endPoint, StartWidth, EndWidth, context.LineType, out draw);
					}
					else
					{
						// The thickness vector is mapped once into 4D DCS and added to each
						// transformed point to reach the top.
						var offset = ocsToDcs.TransformTo4D(polyline.Thickness * QUAVIRA.Math.Vector3D.ZAxis);
						Action<IList<Point2D>> fillLines = delegate (IList<Point2D> points)
						{
							FillExtruded(context, drawer, ocsToDcs, points, offset);
						};
						Action<QUAVIRA.Math.Point2D, QUAVIRA.Math.Point2D> drawSegment = delegate (QUAVIRA.Math.Point2D from, QUAVIRA.Math.Point2D to)
						{
							DrawOffsetLine(context, drawer, ocsToDcs, offset, from, to);
						};
						Action<ShapeDrawable, int> drawShape = delegate (ShapeDrawable shape, int index)
						{
							shape.DrawWithOffset(context, polyline.Thickness, drawer);
						};
						context.PendingState.DrawDashedLine2D(context, fillLines, drawSegment, drawShape, startPoint, endPoint, StartWidth, EndWidth, context.LineType, out draw);
					}
					if (draw)
					{
						DrawWithContinuousLine(context, polyline, drawer);
					}
				}
			}

			public override void ExpandBounds(VariableWidthPolyline polyline, DrawableDrawContext context, QUAVIRA.Math.Bounds3D bounds, bool exact)
			{
				var ocsToDcs = context.CurrentCoordSystem.OcsToDcs;
				// These are the four exact corners of the tapered band: half of StartWidth on each
				// side of the start point, and half of EndWidth on each side of the end point.
				var direction = endPoint - startPoint;
				var points = context.GetPoints3DBuffer();
				if (direction != QUAVIRA.Math.Vector2D.Zero)
				{
					var unit = direction.GetUnit();
					var normal = new QUAVIRA.Math.Vector2D(-unit.Y, unit.X);
					var halfStart = 0.5 * normal * StartWidth;
					var halfEnd = 0.5 * normal * EndWidth;
					points.Add(ocsToDcs.TransformTo3D(startPoint - halfStart));
					points.Add(ocsToDcs.TransformTo3D(startPoint + halfStart));
					points.Add(ocsToDcs.TransformTo3D(endPoint - halfEnd));
					points.Add(ocsToDcs.TransformTo3D(endPoint + halfEnd));
				}
				else
				{
					// In the degenerate case both points are equal and go straight into bounds,
					// without an extruded copy.
					bounds.Update(ocsToDcs.TransformTo3D(startPoint));
					bounds.Update(ocsToDcs.TransformTo3D(endPoint));
				}
				WireframeEntity.UpdateBoundsWithCoords(polyline, bounds, ocsToDcs, points);
			}

			public override QUAVIRA.Math.Geometry.InsideTestResult ClipToFrustum(VariableWidthPolyline polyline, DrawableDrawContext context, QUAVIRA.Math.Matrix4D matrix, IList<WireframeEntity> insideEntities, DrawableList clippedDrawables)
			{
				var clipper = context.ContextState.Clipper;
				// LineEntity does not read Bounds here. It builds the band corners itself.
				if (startPoint != endPoint)
				{
					var direction = endPoint - startPoint;
					var unit = direction.GetUnit();
					var normal = new QUAVIRA.Math.Vector2D(-unit.Y, unit.X);
					var halfStart = 0.5 * normal * StartWidth;
					var halfEnd = 0.5 * normal * EndWidth;
					// The corners run around the band without crossing: start right, end right,
					// end left, then start left, since normal points left.
					var corners = new QUAVIRA.Math.Point2D[] { startPoint - halfStart, endPoint - halfEnd, endPoint + halfEnd, startPoint + halfStart, };
					bool mayIntersect;
					if (polyline.Thickness == 0)
					{
						// The pre-test clips the exact band quad in 3D, not a bounding rectangle
						// as in ArcEntity.
						var worldPoly = new QUAVIRA.Math.Geometry.Polygon3D(matrix, corners);

						bool isClipped;
						IList<IList<QUAVIRA.Math.Point3D>> clippedPolys = clipper.ClipPolygon(worldPoly, out isClipped);
						// If the quad was clipped away entirely, the line is Outside. If it was
						// not clipped at all, it lies wholly inside, and the entity is kept as is.
						if (isClipped && clippedPolys.Count == 0)
						{
							return InsideTestResult.Outside;
						}
						else
						{
							mayIntersect = isClipped;
						}
					}
					else
					{
						// Extruded lines skip the pre-test and are always clipped piece by piece.
						mayIntersect = true;
					}
					if (mayIntersect)
					{
						// Line bounding box partially inside.

						var allInside = true;
						var allOutside = true;
						var depthOffset = context.ContextState.ContextCsDepthOffset;
						var output = new DrawableList(depthOffset);
						InsideTestResult r;
						bool draw;
						if (polyline.Thickness == 0)
						{
							Action<IList<Point2D>> clipPolygon = delegate (IList<Point2D> polygon)
							{
								ClipPolygonToDrawables(context, matrix, clipper, polygon, output, ref allInside, ref allOutside);
							};
							Action<QUAVIRA.Math.Point2D, QUAVIRA.Math.Point2D> clipSegment = delegate (QUAVIRA.Math.Point2D from, QUAVIRA.Math.Point2D to)
							{
								ClipSegment2D(context, matrix, clipper, from, to, output, ref allInside, ref allOutside);
							};
							Action<ShapeDrawable, int> clipShape = delegate (ShapeDrawable shape, int index)
							{
								shape.RenderClipped(context, matrix, clipper, item => output.Add(item.ToDrawable(depthOffset)), ref allInside, ref allOutside);
							};
							context.PendingState.DrawDashedLine2D(context, clipPolygon, clipSegment, clipShape, startPoint, endPoint, StartWidth, EndWidth, context.LineType, out draw);
						}
						else
						{
							var extrusion = polyline.Thickness * QUAVIRA.Math.Vector3D.ZAxis;
							// Translating by the extrusion before applying matrix maps each OCS
							// point to its top copy. worldExtrusion serves the shape callbacks.
							var extrudedMatrix = matrix * QUAVIRA.Math.Transformation4D.Translation(extrusion);
							var worldExtrusion = matrix.Transform(extrusion);

							Action<IList<Point2D>> clipPolygon = delegate (IList<Point2D> polygon)
							{
								ClipPolylinePoints(context, clipper, matrix, extrudedMatrix, polygon, output, ref allInside, ref allOutside);
							};
							Action<QUAVIRA.Math.Point2D, QUAVIRA.Math.Point2D> clipSegment = delegate (QUAVIRA.Math.Point2D from, QUAVIRA.Math.Point2D to)
							{
								ClipRectangleEdges(context, clipper, matrix, extrudedMatrix, from, to, output, ref allInside, ref allOutside);
							};
							Action<ShapeDrawable, int> clipShape = delegate (ShapeDrawable shape, int index)
							{
								CollectFilledItems(context, clipper, depthOffset, matrix, worldExtrusion, shape, ref allInside, ref allOutside, output);
							};

							context.PendingState.DrawDashedLine2D(context, clipPolygon, clipSegment, clipShape, startPoint, endPoint, StartWidth, EndWidth, context.LineType, out draw);
						}
						if (draw)
						{
							// When draw is set, the whole cached path is clipped as a continuous
							// line, and the gathered pieces are dropped.
							r = ClipAndCollect(context, polyline, insideEntities, clippedDrawables);
						}
						else
						{
							// The two flags combine the results of every callback that DrawDashedLine2D made.
							r = ClipHelper.ToInsideTestResult(allInside, allOutside);
							switch (r)
							{
								case InsideTestResult.Inside:
									insideEntities.Add(this);
									break;
								case InsideTestResult.BothSides:
									clippedDrawables.AddRange(output);
									break;
							}
						}
						return r;
					}
					else
					{
						// The whole band quad passed the pre-test unclipped, so the entity is kept
						// without piece-by-piece clipping.
						insideEntities.Add(this);
						return InsideTestResult.Inside;
					}
				}
				else
				{
					// A zero-length line is tested by its start point only. If the point is
					// outside, BothSides is returned with nothing added.
					if (clipper.IsInside(matrix.TransformTo3D(startPoint)))
					{
						insideEntities.Add(this);
						return InsideTestResult.Inside;
					}
					else
					{
						return InsideTestResult.BothSides;
					}
				}
			}
		}
	}
}
