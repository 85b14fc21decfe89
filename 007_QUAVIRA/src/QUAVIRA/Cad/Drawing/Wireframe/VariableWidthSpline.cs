/*
 * Draws a B-spline as a band whose width changes linearly from a start width to an end width,
 * optionally extruded by a thickness along the Z axis. Draw, Clip, GetBounds and GetWorldBounds
 * each rebuild the curve from the vertex positions, clamp it when it is closed, and refine its
 * knots. They then treat the refined control points as the center line, which GetPrinceLines
 * offsets to both sides. The left line in order, followed by the right line in reverse, forms the
 * closed outline that is filled, clipped or bounded. Dashed linetypes pass the center line to
 * DrawDashedPolyline2D, which calls back for each piece.
 */
using System;
using System.Collections.Generic;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Collections.Generic;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Drawing.Wireframe
{
	/// <summary>
	/// Widths come from princeStartWidth and princeEndWidth unless the first or last vertex
	/// overrides them. Widths of inner vertices and all vertex bulges are not read.
	/// </summary>
	internal class VariableWidthSpline : IDrawable, IDrawableWithOptionalBounds, IDrawableFactory
	{
		/// <summary>
		/// Only vertex positions and the first and last vertex widths are used.
		/// </summary>
		private IVertex2DCollection vertices;
		private bool isClosed;
		private int degree;
		private double princeStartWidth;
		private double princeEndWidth;
		private double extrusionThickness;
		/// <summary>
		/// Multiplied on the right of each coordinate-system matrix, so it is applied to the band
		/// before the context or display mapping.
		/// </summary>
		private Matrix4D transform;
		/// <summary>
		/// Result of GetBounds; null until the first call, and afterwards returned without
		/// rechecking the vertices.
		/// </summary>
		private IBounds3D bounds;

		#region Construction

		public VariableWidthSpline(
			IVertex2DCollection vertices, bool isClosedSpline, int splineDegree, double princeStartWidth,
			double princeEndWidth, double extrusionThickness, Matrix4D transform)
		{
			this.vertices = vertices;
			isClosed = isClosedSpline;
			degree = splineDegree;
			this.princeStartWidth = princeStartWidth;
			this.princeEndWidth = princeEndWidth;
			this.extrusionThickness = extrusionThickness;
			this.transform = transform;
		}

		#endregion

		#region IHasBounds3D Interface

		public IBounds3D GetBounds(DrawableDrawContext drawContext, out bool canClip)
		{
			canClip = true;
			// Bounds are built with the bounds-specific flatten epsilon rather than the relative
			// one used for drawing and clipping.
			if (bounds == null)
			{
				Bounds2D bounds2D = new Bounds2D();
				BSplineCurve2D polyOrSplineCurve = GetPolyOrSplineCurve(drawContext);
				BSplineCurve2D clampedCurve =
					GetClampedCurve(drawContext, polyOrSplineCurve).RefineKnots(
						drawContext.Config.ShapeFlattenEpsilonForBoundsCalculation, 10);
				IList<Point2D> centerLine = clampedCurve.ControlPoints;
				double startWidth, endWidth;
				GetPrinceStartAndEndWidth(out startWidth, out endWidth);
				QuickList<Point2D> leftLine = new QuickList<Point2D>();
				QuickList<Point2D> rightLine = new QuickList<Point2D>();
				GetPrinceLines(centerLine, startWidth, endWidth, leftLine, rightLine);
				// leftLine and rightLine always have the same count, because GetPrinceLines adds
				// to both together or skips both.
				int count = leftLine.Count;
				for (int i = 0; i < count; i++)
				{
					bounds2D.Update(leftLine[i]);
					bounds2D.Update(rightLine[i]);
				}
				// Zero thickness gives a flat rectangle. Otherwise a box is built from the 2D
				// minimum; for example, 2D bounds (1,2) to (4,6) with thickness 3 give a box at
				// (1,2,0) with edges 3 along X, 4 along Y and 3 along Z.
				if (extrusionThickness == 0)
				{
					bounds = new OrientedRectangle3D(bounds2D);
				}
				else
				{
					Vector2D delta = bounds2D.Delta;
					OrientedBox3D orientedBox = new OrientedBox3D(
						(Point3D)bounds2D.Min, delta.X * Vector3D.XAxis, delta.Y * Vector3D.YAxis,
						extrusionThickness * Vector3D.ZAxis);
					bounds = orientedBox;
				}
				// The box is built in untransformed coordinates and only then mapped through
				// transform.
				bounds = bounds.GetTransformedBounds(transform);
			}
			return bounds;
		}

		#endregion

		#region IDrawable Interface

		/// <summary>
		/// Gets a depth offset for the <see cref="IDrawable"/>, which is used to make sure that
		/// new <see cref="IDrawable"/>s are not created (when clipping an <see cref="IDrawable"/>) at an index
		/// where different (e.g. coplanar) <see cref="IDrawable"/>s exist.
		/// </summary>
		public int CsDepthOffset { get { return 0; } }

		public InsideTestResult Clip(
			DrawableDrawContext drawContext, out IDrawable clippedDrawable)
		{
			// With no context state or no clipper, the whole spline counts as inside.
			IClipper3D clipper = drawContext.ContextState?.Clipper;
			if (clipper == null)
			{
				clippedDrawable = this;
				return InsideTestResult.Inside;
			}
			bool atLeastInside = true;
			bool atLeastOutside = true;
			int contextCsDepthOffset = drawContext.ContextState.ContextCsDepthOffset;
			DrawableList toBeAddedDrawables = new DrawableList(contextCsDepthOffset);
			BSplineCurve2D polyOrSplineCurve = GetPolyOrSplineCurve(drawContext);
			BSplineCurve2D clampedCurve =
				GetClampedCurve(drawContext, polyOrSplineCurve).RefineKnots(
					drawContext.Config.RelativeShapeFlattenEpsilon, 10);
			IList<Point2D> centerLine = clampedCurve.ControlPoints;
			double startWidth, endWidth;
			GetPrinceStartAndEndWidth(out startWidth, out endWidth);
			// Because transform is on the right, it is applied first and OcsToContextCs second.
			Matrix4D ocsToContextCs = drawContext.ContextState.OcsToContextCs * transform;
			if (drawContext.DrawContinuousLineType)
			{
				DrawClippedContinuous(drawContext, clipper,
					ref atLeastInside, ref atLeastOutside, contextCsDepthOffset, toBeAddedDrawables,
					centerLine, startWidth, endWidth, ocsToContextCs);
			}
			else
			{
				// The pre-transform must stay in force only for the dashed call; RestoreTransforms
				// undoes it right afterwards.
				drawContext.SetPreTransform(transform, false);
				// A zero thickness yields a zero vector, and the callback then skips the
				// extrusion.
				Vector3D extrusionNormalInTransformedCoordinate =
					extrusionThickness == 0 ? Vector3D.Zero :
					extrusionThickness *
					ocsToContextCs.Transform(
						Vector3D.ZAxis);
				int count = centerLine.Count;
				int lastPointIndex = count - 1;
				drawContext.PendingState.DrawDashedPolyline2D(
					drawContext, (leftLine, rightLine) =>
					{
						// Builds the outline of one dash piece: left points forward, then right
						// points backward. For example, L0 L1 L2 and R0 R1 R2 give L0 L1 L2 R2 R1
						// R0, which traces around the band.
						List<Point3D> clippedPolyline = new List<Point3D>(leftLine.Count * 2);
						for (int i = 0; i < leftLine.Count; i++)
							clippedPolyline.Add(ocsToContextCs.TransformTo3D(leftLine[i]));
						for (int i = rightLine.Count - 1; i >= 0; i--)
							clippedPolyline.Add(ocsToContextCs.TransformTo3D(rightLine[i]));
						ClipHelper.AddClippedPolygon(
							clipper, clippedPolyline, contextCsDepthOffset,
							toBeAddedDrawables, ref atLeastInside, ref atLeastOutside);
						if (extrusionThickness != 0)
						{
							ClipExtruded(clipper, clippedPolyline, extrusionNormalInTransformedCoordinate,
								contextCsDepthOffset, toBeAddedDrawables, ref atLeastInside, ref atLeastOutside);
						}
					},
					drawContext.LineType, centerLine, isClosed, vertexIndex =>
					GetOffset(vertexIndex, centerLine, startWidth, endWidth, lastPointIndex), out bool didAddLinePatterns);
				drawContext.RestoreTransforms();
				// When the dashed call reports didAddLinePatterns, the full continuous band is
				// clipped as well. It adds to the same list and flags.
				if (didAddLinePatterns)
				{
					DrawClippedContinuous(drawContext, clipper, ref atLeastInside, ref atLeastOutside,
						contextCsDepthOffset, toBeAddedDrawables, centerLine, startWidth, endWidth, ocsToContextCs);
				}
			}
			// Turns the two flags and the collected drawables into the result: this, the collected
			// list, or the outcome.
			return ClipHelper.SelectInsideResult(
				atLeastInside, atLeastOutside, this, toBeAddedDrawables, out clippedDrawable);
		}

		private void DrawClippedContinuous(
			DrawableDrawContext drawContext, IClipper3D clipper, ref bool atLeastInside,
			ref bool atLeastOutside, int contextCsDepthOffset,
			DrawableList toBeAddedDrawables, IList<Point2D> centerLine, double startWidth,
			double endWidth, Matrix4D ocsToContextCs)
		{
			QuickList<Point2D> leftLine = new QuickList<Point2D>();
			QuickList<Point2D> rightLine = new QuickList<Point2D>();
			GetPrinceLines(centerLine, startWidth, endWidth, leftLine, rightLine);
			// Clip polygon.
			int count = leftLine.Count;
			// Room for every left and right point, since the outline holds both lines once each.
			List<Point3D> clippedPolygon = new List<Point3D>(2 * count);
			for (int i = 0; i < count; i++)
				clippedPolygon.Add(ocsToContextCs.TransformTo3D(leftLine[i]));

			for (int i = count - 1; i >= 0; i--)
				clippedPolygon.Add(ocsToContextCs.TransformTo3D(rightLine[i]));

			ClipHelper.AddClippedPolygon(
				clipper, clippedPolygon, contextCsDepthOffset,
				toBeAddedDrawables, ref atLeastInside, ref atLeastOutside);
			// Computed even for zero thickness, but used only when the thickness is nonzero.
			Vector3D extrusionNormalInTransformedCoordinate =
				extrusionThickness * ocsToContextCs.Transform(Vector3D.ZAxis);
			if (extrusionThickness != 0)
			{
				ClipExtruded(clipper, clippedPolygon, extrusionNormalInTransformedCoordinate,
					contextCsDepthOffset, toBeAddedDrawables, ref atLeastInside, ref atLeastOutside);
			}
		}

		/// <summary>
		/// For n outline points, this adds n edge polylines from each point to its offset copy,
		/// plus one offset polygon. The offset polygon is collected while walking backwards, so its
		/// vertex order is reversed relative to the base polygon.
		/// </summary>
		private void ClipExtruded(IClipper3D clipper, List<Point3D> clippedPolygon,
			Vector3D extrusionNormalInTransformedCoordinate, int contextCsDepthOffset,
			DrawableList toBeAddedDrawables, ref bool atLeastInside, ref bool atLeastOutside)
		{
			List<Point3D> invertedPolygon = new List<Point3D>(clippedPolygon.Count);
			for (int i = clippedPolygon.Count - 1; i >= 0; i--)
			{
				Point3D point = clippedPolygon[i];
				Point3D invertedPoint = point + extrusionNormalInTransformedCoordinate;
				invertedPolygon.Add(invertedPoint);
				ClipHelper.AddClippedPolyline(
					clipper, new Polyline3D(new Point3D[] { point, invertedPoint }), contextCsDepthOffset,
					toBeAddedDrawables, ref atLeastInside, ref atLeastOutside);
			}
			ClipHelper.AddClippedPolygon(
				clipper, invertedPolygon, contextCsDepthOffset,
				toBeAddedDrawables, ref atLeastInside, ref atLeastOutside);
		}

		public void Draw(
			DrawableDrawContext drawContext, IDrawer2D drawer)
		{
			BSplineCurve2D polyOrSplineCurve = GetPolyOrSplineCurve(drawContext);
			BSplineCurve2D clampedCurve =
				GetClampedCurve(drawContext, polyOrSplineCurve).RefineKnots(
					drawContext.Config.RelativeShapeFlattenEpsilon, 10);
			IList<Point2D> centerLine = clampedCurve.ControlPoints;
			double startWidth, endWidth;
			GetPrinceStartAndEndWidth(out startWidth, out endWidth);
			// Same order as in Clip: transform first, then object-to-display mapping.
			Matrix4D transformationMatrix =
				drawContext.CurrentCoordSystem.OcsToDcs * transform;
			if (drawContext.DrawContinuousLineType)
			{
				DrawContinuous(drawContext, drawer, centerLine, startWidth, endWidth, transformationMatrix);
			}
			else
			{
				drawContext.SetPreTransform(transform, false);
				Vector2D extrusionNormalInTransformedCoordinate =
					extrusionThickness == 0 ? Vector2D.Zero :
					extrusionThickness *
					transformationMatrix.TransformTo2D(Vector3D.ZAxis);
				int count = centerLine.Count;
				int lastPointIndex = count - 1;

				drawContext.PendingState.DrawDashedPolyline2D(
					drawContext, (left, right) =>
					{
						// The polygon goes into a buffer supplied by the draw context instead of a
						// new list.
						IList<Point2D> polygon = drawContext.GetPoints2DBuffer();
						for (int i = 0; i < left.Count; i++)
							polygon.Add(transformationMatrix.Transform(left[i]));
						for (int i = right.Count - 1; i >= 0; i--)
							polygon.Add(transformationMatrix.Transform(right[i]));
						// A dash piece with two or fewer points cannot enclose an area, so it is
						// stroked instead of filled.
						if (polygon.Count > 2)
							drawer.FillLines(polygon);
						else
							drawer.DrawLines(polygon, false);
						if (extrusionThickness != 0)
						{
							// The top copy has as many points as polygon, so the same count test
							// picks fill or stroke for it.
							QuickList<Point2D> invertedCenterLine = new QuickList<Point2D>();
							DrawExtrusion(drawer, polygon, extrusionNormalInTransformedCoordinate,
								invertedCenterLine);
							if (polygon.Count > 2)
								drawer.FillLines(invertedCenterLine);
							else
								drawer.DrawLines(invertedCenterLine, false);
						}
					},
					drawContext.LineType, centerLine, isClosed, vertexIndex =>
					GetOffset(vertexIndex, centerLine, startWidth, endWidth, lastPointIndex), out bool didAddLinePatterns);
				drawContext.RestoreTransforms();
				if (didAddLinePatterns)
				{
					DrawContinuous(drawContext, drawer, centerLine, startWidth, endWidth, transformationMatrix);
				}
			}
		}

		private void DrawContinuous(
			DrawableDrawContext drawContext, IDrawer2D drawer, IList<Point2D> centerLine,
			double startWidth, double endWidth, Matrix4D transformationMatrix)
		{
			QuickList<Point2D> leftLine = new QuickList<Point2D>();
			QuickList<Point2D> rightLine = new QuickList<Point2D>();
			GetPrinceLines(centerLine, startWidth, endWidth, leftLine, rightLine);
			IList<Point2D> polygon = drawContext.GetPoints2DBuffer();
			int count = leftLine.Count;
			for (int i = 0; i < count; i++)
			{
				Point2D lp = leftLine[i];
				polygon.Add(transformationMatrix.Transform(lp));
			}
			for (int i = count - 1; i >= 0; i--)
			{
				Point2D rp = rightLine[i];
				polygon.Add(transformationMatrix.Transform(rp));
			}
			// The continuous band is always filled, whatever its point count.
			drawer.FillLines(polygon);
			if (extrusionThickness != 0)
			{
				Vector2D extrusionNormalInTransformedCoordinate =
					extrusionThickness *
					transformationMatrix.TransformTo2D(Vector3D.ZAxis);
				QuickList<Point2D> invertedCenterLine = new QuickList<Point2D>();
				DrawExtrusion(drawer, polygon, extrusionNormalInTransformedCoordinate,
					invertedCenterLine);
				drawer.FillLines(invertedCenterLine);
			}
		}

		#endregion

		#region Private Methods

		private BSplineCurve2D GetPolyOrSplineCurve(
			DrawableDrawContext drawContext)
		{
			// Only vertex positions become control points; the drawContext parameter is not used.
			BSplineCurve2D polyOrSplineCurve = new BSplineCurve2D();
			polyOrSplineCurve.Degree = degree;
			for (int i = 0; i < vertices.Count; i++)
			{
				IVertex2D vertex = vertices.GetIVertex2D(i);
				polyOrSplineCurve.ControlPoints.Add(vertex.Position);
			}
			// Default knot values depend on the degree, the control point count and whether the
			// curve is closed.
			polyOrSplineCurve.AddKnots(
				BSplineD.CreateDefaultKnotValues(
					degree, polyOrSplineCurve.ControlPoints.Count, isClosed));
			return polyOrSplineCurve;
		}

		private BSplineCurve2D GetClampedCurve(
			DrawableDrawContext drawContext, BSplineCurve2D polyOrSplineCurve)
		{
			BSplineCurve2D bSplineCurve2D = polyOrSplineCurve;
			// WrapControlPoints changes the passed curve itself. Every caller passes a curve
			// freshly built by GetPolyOrSplineCurve, so repeated calls do not wrap twice.
			if (isClosed)
			{
				bSplineCurve2D.WrapControlPoints();
				bSplineCurve2D = bSplineCurve2D.GetClamped();
			}
			return bSplineCurve2D;
		}

		private void GetPrinceStartAndEndWidth(out double startWidth, out double endWidth)
		{
			// A nonzero StartWidth on the first vertex overrides princeStartWidth, and a nonzero
			// EndWidth on the last vertex overrides princeEndWidth.
			IVertex2D firstVertex = vertices.GetIVertex2D(0);
			startWidth = princeStartWidth;
			if (firstVertex.StartWidth != 0)
				startWidth = firstVertex.StartWidth;
			IVertex2D lastVertex = vertices.GetIVertex2D(vertices.Count - 1);
			endWidth = princeEndWidth;
			if (lastVertex.EndWidth != 0)
				endWidth = lastVertex.EndWidth;
		}

		/// <summary>
		/// Gives the same half-width offset as GetPrinceLines for one index, but without skipping
		/// zero direction vectors. An index outside 0 to lastPointIndex throws.
		/// </summary>
		private static Vector2D GetOffset(
			int i, IList<Point2D> points, double startWidth, double endWidth,
			int lastPointIndex)
		{
			// Linear interpolation by index; for example, widths 2 to 6 over 5 points give 4 at
			// index 2.
			double param = startWidth + i / (double)lastPointIndex * (endWidth - startWidth);
			Vector2D delta;
			// Interior points use the central difference of their neighbours; the end points use
			// their single adjacent edge.
			if (i > 0 && i < lastPointIndex)
				delta = points[i + 1] - points[i - 1];
			else if (i == 0)
				delta = points[i + 1] - points[0];
			else if (i == lastPointIndex)
				delta = points[i] - points[i - 1];
			else
				throw new Exception(StringLookup.GetString(94609) + i + StringLookup.GetString(94554));
			// Rotates the direction by 90 degrees counterclockwise and normalises it. Scaling by
			// half the width places each side at half the width from the center.
			Vector2D offset = new Vector2D(-delta.Y, delta.X).GetUnit();
			return 0.5 * param * offset;
		}

		private static void GetPrinceLines(
			IList<Point2D> points, double startWidth, double endWidth,
			IList<Point2D> leftLine, IList<Point2D> rightLine)
		{
			int count = points.Count;
			int lastPointIndex = count - 1;
			// The width parameter uses the original index i, so skipping a point does not shift
			// the widths of later points.
			for (int i = 0; i < count; i++)
			{
				double param = startWidth + i / (double)lastPointIndex * (endWidth - startWidth);
				Vector2D delta;
				if (i > 0 && i < lastPointIndex)
				{
					delta = points[i + 1] - points[i - 1];
					// When both neighbours coincide, the point falls back to its incoming edge. If
					// that also has zero length, the point is dropped from both lines.
					if (delta == Vector2D.Zero)
					{
						delta = points[i] - points[i - 1];
						if (delta == Vector2D.Zero)
							continue;
					}
				}
				else if (i == 0)
				{
					delta = points[i + 1] - points[0];
					if (delta == Vector2D.Zero)
						continue;
				}
				else if (i == lastPointIndex)
				{
					delta = points[i] - points[i - 1];
					if (delta == Vector2D.Zero)
						continue;
				}
				else
				{
					throw new Exception(StringLookup.GetString(94552) + i + StringLookup.GetString(94914));
				}
				Vector2D offset = new Vector2D(-delta.Y, delta.X).GetUnit();
				Vector2D normalOffset = 0.5 * param * offset;
				Point2D point = points[i];
				// leftLine gets the point minus the rotated offset, and rightLine gets the point
				// plus it.
				leftLine.Add(point - normalOffset);
				rightLine.Add(point + normalOffset);
			}
		}

		private static void DrawExtrusion(
			IDrawer2D drawer,
			IList<Point2D> centerLine,
			Vector2D extrusionNormalInTransformedCoordinate,
			IList<Point2D> invertedCenterLine)
		{
			// Receives the band outline, not a center line. It draws one side edge from each point
			// to its offset copy and collects the copies in the same order.
			for (int i = 0; i < centerLine.Count; i++)
			{
				Point2D point = centerLine[i];
				Point2D invertedPoint = point + extrusionNormalInTransformedCoordinate;
				drawer.DrawLine(point, invertedPoint);
				invertedCenterLine.Add(invertedPoint);
			}
		}

		#endregion

		#region Public Methods

		public void GetWorldBounds(
			DrawableDrawContext drawContext, Bounds3D bounds, bool continuous)
		{
			// Expands the caller's bounds in place, using the same matrix as Draw; nothing is
			// cached here.
			BSplineCurve2D polyOrSplineCurve = GetPolyOrSplineCurve(drawContext);
			BSplineCurve2D clampedCurve =
				GetClampedCurve(drawContext, polyOrSplineCurve).RefineKnots(
					drawContext.Config.RelativeShapeFlattenEpsilon, 10);
			IList<Point2D> centerLine = clampedCurve.ControlPoints;
			double startWidth, endWidth;
			GetPrinceStartAndEndWidth(out startWidth, out endWidth);
			Matrix4D transformationMatrix =
				drawContext.CurrentCoordSystem.OcsToDcs * transform;
			if (extrusionThickness == 0)
			{
				QuickList<Point2D> left = new QuickList<Point2D>();
				QuickList<Point2D> right = new QuickList<Point2D>();
				GetPrinceLines(
					centerLine, startWidth, endWidth, left, right);
				int leftCount = left.Count;
				for (int i = 0; i < leftCount; i++)
				{
					Point2D lp = left[i];
					Point2D rp = right[i];
					bounds.Update(transformationMatrix.TransformTo3D(lp));
					bounds.Update(transformationMatrix.TransformTo3D(rp));
				}
			}
			else
			{
				// With a thickness, each left and right point and its extruded copy are added, so
				// both the base and the top of the band are covered.
				Vector3D extrusionNormalInTransformedCoordinate =
					extrusionThickness *
					transformationMatrix.Transform(Vector3D.ZAxis);
				QuickList<Point2D> left = new QuickList<Point2D>();
				QuickList<Point2D> right = new QuickList<Point2D>();
				GetPrinceLines(
					centerLine, startWidth, endWidth, left, right);
				int leftCount = left.Count;
				for (int i = 0; i < leftCount; i++)
				{
					Point2D lp = left[i];
					Point2D rp = right[i];
					Point3D lpTransformed = transformationMatrix.TransformTo3D(lp);
					Point3D rpTransformed = transformationMatrix.TransformTo3D(rp);
					bounds.Update(lpTransformed);
					bounds.Update(lpTransformed + extrusionNormalInTransformedCoordinate);
					bounds.Update(rpTransformed);
					bounds.Update(rpTransformed + extrusionNormalInTransformedCoordinate);
				}
			}
		}
		#endregion

		public IDrawable BoundsDrawable { get { return this; } }

		/// <summary>
		/// Null until GetBounds has run.
		/// </summary>
		public IBounds3D Bounds { get { return bounds; } }

		public bool ClipTest(DrawableDrawContext drawContext, ref bool isSimple)
		{
			return DrawableBase.TestBounds(drawContext, this, ref isSimple);
		}

		IDrawableInstance IDrawableFactory.CreateInstance(DrawableDrawContext drawContext)
		{
			return new EmptyDrawableInstance.BoundsWrapperInstance(this);
		}
	}
}
