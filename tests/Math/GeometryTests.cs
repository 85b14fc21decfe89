/*
 * Checks the geometry types against hand-worked cases. They cover the even-odd inside test on an L
 * shape, a 4D matrix product applied to a point and a vector and then inverted, and the convex
 * hull of the L plus an inner point. They also cover flattening a rational circle spline within a
 * tolerance, the expanded bounds of a flat rectangle, and a clamped quadratic B-spline. The L
 * shape is shared by the polygon and hull tests; every other test builds its own data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;
using Xunit;

namespace QUAVIRA.Tests.Math
{
    public class GeometryTests
    {
        // An L shape: the notch at the upper right lies outside.
        private static readonly Point2D[] LShape =
        {
            new Point2D(0, 0), new Point2D(40, 0), new Point2D(40, 10),
            new Point2D(10, 10), new Point2D(10, 30), new Point2D(0, 30)
        };

        [Fact]
        public void PolygonInsideTestFollowsTheEvenOddRule()
        {
            Polygon2D polygon = new Polygon2D(LShape);
            Assert.True(polygon.IsInside(new Point2D(5, 5)));
            Assert.True(polygon.IsInside(new Point2D(35, 5)));
            Assert.False(polygon.IsInside(new Point2D(20, 20)));   // in the notch
            Assert.False(polygon.IsInside(new Point2D(-1, 5)));
            // Two points make a polygon with no area, so even a point on its only edge is outside.
            Assert.False(new Polygon2D(LShape.Take(2)).IsInside(new Point2D(5, 0)));
        }

        [Fact]
        public void MatrixProductTransformsRightToLeftAndInverts()
        {
            // The right-hand factor acts first: (1, 2, 3) is scaled by 2 to (2, 4, 6), then moved
            // by 10 along X to (12, 4, 6).
            Matrix4D m = Transformation4D.Translation(10, 0, 0) * Transformation4D.Scaling(2);
            Point3D p = m.Transform(new Point3D(1, 2, 3));
            Assert.Equal(new Point3D(12, 4, 6), p);
            // A vector is scaled but not moved, since translation acts only on points.
            Assert.Equal(new Vector3D(2, 4, 6), m.Transform(new Vector3D(1, 2, 3)));
            // The round trip through the inverse is compared within 1e-12 rather than exactly.
            Assert.True(Point3D.AreApproxEqual(new Point3D(1, 2, 3), m.GetInverse().Transform(p), 1e-12));
            // A zero scale in Y makes the matrix singular, so the inverse is expected to throw.
            Assert.Throws<ArithmeticException>(() => Transformation4D.Scaling(1, 0, 1).GetInverse());
        }

        [Fact]
        public void ConvexHullDropsInnerAndConcavePoints()
        {
            // The hull of the L's six corners plus (5, 5) drops the reflex corner (10, 10) and the
            // inner point, which leaves five corners.
            Polygon2D hull = ConvexHull2D.FromUnorderedPoints(LShape.Concat(new[] { new Point2D(5, 5) }).ToArray());
            Assert.Equal(5, hull.Count);
            Assert.DoesNotContain(new Point2D(10, 10), hull);
            Assert.DoesNotContain(new Point2D(5, 5), hull);
            // (20, 15) lies in the notch, outside the L but inside its hull.
            Assert.True(hull.IsInside(new Point2D(20, 15)));
        }

        [Fact]
        public void CircleCurveIsFlattenedWithinEpsilon()
        {
            // The rational spline of a unit circle, refined until its control polygon lies within
            // epsilon of the curve: vertices and chord middles stay near radius 1.
            const double epsilon = 1e-3;
            List<Point3D> points = new List<Point3D>();
            // Only the point callback is used; the two empty actions ignore the other
            // notifications.
            Curve4D.CreateCircle(Matrix4D.Identity).Render(epsilon, false, () => { }, () => { },
                p => points.Add(p.ToPoint3D()));
            Assert.True(points.Count > 16);
            for (int i = 1; i < points.Count; i++)
            {
                Point3D a = points[i - 1], b = points[i];
                // Both the vertex and the chord middle are checked, so a chord sampled too
                // coarsely fails on its middle.
                Assert.InRange(((Vector3D)a).GetLength(), 1 - epsilon, 1 + epsilon);
                Assert.InRange(((Vector3D)Point3D.GetWeighted(a, b, 0.5)).GetLength(), 1 - epsilon, 1 + epsilon);
            }
        }

        [Fact]
        public void RectangleWithParallelAxesExpandsAsTheSegmentItCovers()
        {
            // Seen edge-on the rectangle is the segment from x = -2 to x = 4.
            IBounds3D bounds = new OrientedRectangle3D(new Point3D(0, 0, 0), new Vector3D(4, 0, 0), new Vector3D(-2, 0, 0))
                .GetExpandedBounds(1);
            // With a margin of 1 the bounds take in (-2.5, 0.5, 0) and (4.5, 0, -0.5), but not
            // (5.5, 0, 0), which is 1.5 past the end at x = 4.
            Assert.True(bounds.IsInside(new Point3D(-2.5, 0.5, 0), 1e-9));
            Assert.True(bounds.IsInside(new Point3D(4.5, 0, -0.5), 1e-9));
            Assert.False(bounds.IsInside(new Point3D(5.5, 0, 0), 1e-9));
        }

        [Fact]
        public void BSplineCurvePassesThroughClampedEndsAndBlendsInside()
        {
            // Quadratic, clamped: ends on the first and last control points, middle of one span
            // at 1/4 P0 + 1/2 P1 + 1/4 P2.
            Point3D[] points = { new Point3D(0, 0, 0), new Point3D(2, 4, 0), new Point3D(4, 0, 0) };
            // Each end has three repeated knots, one more than the degree of 2, which clamps the
            // curve so parameters 0 and 1 give the end points exactly.
            double[] knots = { 0, 0, 0, 1, 1, 1 };
            Assert.Equal(points[0], BSplineCurve3D.Evaluate(2, points, knots, 0));
            Assert.Equal(points[2], BSplineCurve3D.Evaluate(2, points, knots, 1));
            // 0.25 * (0, 0) + 0.5 * (2, 4) + 0.25 * (4, 0) = (2, 2).
            Assert.True(Point3D.AreApproxEqual(new Point3D(2, 2, 0), BSplineCurve3D.Evaluate(2, points, knots, 0.5), 1e-12));
        }
    }
}
