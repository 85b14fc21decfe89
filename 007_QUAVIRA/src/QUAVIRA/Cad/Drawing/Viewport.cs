/*
 * Classifies geometry against the viewport as Inside, Outside or BothSides. The bounds overload
 * projects box corners to 2D, wraps them in a convex hull, and passes the hull to a polygon
 * clipper whose callback counts output points. The point and segment overloads compare directly
 * against the range 0 to 1.
 */
using System.Collections.Generic;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;
using static QUAVIRA.Math.Geometry.BlinnClipper2D;

namespace QUAVIRA.Cad.Drawing
{
	public class Viewport
	{
		private static readonly IntervalD unitInterval = new IntervalD(0d, false, 1d, false);

		private PolygonClipper polygonClipper;

		/// <summary>
		/// Reset before each Clip call and raised by OnClippedPoint.
		/// </summary>
		private int clippedPointCount;

		private List<Point3D> corners;

		private Point2D[] projectedCorners;

		private Polygon2D hull;

		public Viewport()
		{
			corners = new List<Point3D>(8);
			projectedCorners = new Point2D[8];
			hull = new Polygon2D(16);
			polygonClipper = new PolygonClipper(OnClippedPoint);
		}

		public InsideTestResult ClipTest(Matrix4D toClipTransform, IBounds3D boundsWcs)
		{
			corners.Clear();
			boundsWcs.CollectCorners(corners);
			int i = 0;
			while (i < corners.Count)
			{
				projectedCorners[i] = toClipTransform.TransformTo2D(corners[i]);
				int num = 1;
				i += num;
			}
			hull.Clear();
			ConvexHull2D.FromUnorderedPoints(projectedCorners, 0, corners.Count, hull);
			clippedPointCount = 0;
			polygonClipper.Clip(hull);
			if (polygonClipper.AllPointsInside)
			{
				return InsideTestResult.Inside;
			}
			// Two or fewer clipped points enclose no area, so the box counts as Outside.
			if (clippedPointCount > 2)
			{
				return InsideTestResult.BothSides;
			}
			return InsideTestResult.Outside;
		}

		public InsideTestResult ClipTest(Point2D p0, Point2D p1)
		{
			if (IsOutsideUnitRange(p0.X, p1.X))
			{
				return InsideTestResult.Outside;
			}
			if (IsOutsideUnitRange(p0.Y, p1.Y))
			{
				return InsideTestResult.Outside;
			}
			// Only per-axis ranges are checked, so a segment crossing past a corner can still
			// report BothSides.
			return InsideTestResult.BothSides;
		}

		private static bool IsOutsideUnitRange(double start, double end)
		{
			// Swapping accepts ends in either order: 1.4 and -0.2 become -0.2 to 1.4, which
			// overlaps the range.
			if (start > end)
			{
				double num = start;
				start = end;
				end = num;
			}
			if (start > 1.0)
			{
				return true;
			}
			return end < 0.0;
		}

		public InsideTestResult ClipTest(Point2D p)
		{
			if (p.X >= 0.0 && p.X <= 1.0 && p.Y >= 0.0 && p.Y <= 1.0)
			{
				return InsideTestResult.Inside;
			}
			return InsideTestResult.Outside;
		}

		private void OnClippedPoint(Point2D point)
		{
			clippedPointCount++;
		}
	}
}
