using System.Linq;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;
using Xunit;

namespace QUAVIRA.Tests.Math
{
    public class ShapeTests
    {
        // The cubic Bezier quarter circle strays from the circle by at most 2.8e-4 of the radius.
        private const double BezierCircleError = 2.8e-4;

        private static double MaxChordDeviation(Polyline2D polyline, Point2D center, double radius)
        {
            double max = 0;
            for (int i = 0; i + 1 < polyline.Count; i++)
            {
                // A chord strays most from the arc at its middle (and not at all at its ends).
                Point2D middle = Point2D.GetWeighted(polyline[i], polyline[i + 1], 0.5);
                max = System.Math.Max(max, radius - (middle - center).GetLength());
                max = System.Math.Max(max, System.Math.Abs((polyline[i] - center).GetLength() - radius));
            }
            return max;
        }

        [Fact]
        public void ArcsAreFlattenedWithinEpsilonAndBoundedExactly()
        {
            Point2D center = new Point2D(3, -2);
            const double radius = 10;
            GeneralShape2D shape = new GeneralShape2D();
            shape.AddCircleApproximation(center, radius);
            // An arc from 45 to 135 degrees: its top lies inside one curve, not at an end.
            shape.ArcTo(center, 2 * radius, System.Math.PI / 4, System.Math.PI / 2, true);

            foreach (double epsilon in new[] { 0.5, 0.05, 0.005 })
            {
                Polyline2DCollection flattened = ShapeTool.GetFlattened(shape, epsilon);
                Assert.Equal(2, flattened.Count);
                Assert.True(flattened[0].Closed);
                Assert.False(flattened[1].Closed);
                Assert.InRange(MaxChordDeviation(flattened[0], center, radius), 0, epsilon + BezierCircleError * radius);
                Assert.InRange(MaxChordDeviation(flattened[1], center, 2 * radius), 0, epsilon + BezierCircleError * 2 * radius);
                Assert.True(Point2D.AreApproxEqual(center + 2 * radius * Vector2D.FromAngle(3 * System.Math.PI / 4), flattened[1].Last(), 1e-9));
            }
            // A smaller epsilon takes more points, a larger one fewer.
            Assert.True(ShapeTool.GetFlattened(shape, 0.005)[0].Count > ShapeTool.GetFlattened(shape, 0.5)[0].Count);

            Bounds2D bounds = new Bounds2D();
            shape.AddToBounds(bounds);
            Assert.Equal(center.X - 2 * radius * System.Math.Sqrt(0.5), bounds.Min.X, 9);
            Assert.Equal(center.Y - radius, bounds.Min.Y, 9);
            Assert.Equal(center.X + 2 * radius * System.Math.Sqrt(0.5), bounds.Max.X, 9);
            // The top of the wide arc, at 90 degrees, halfway along its single curve.
            Assert.Equal(center.Y + 2 * radius, bounds.Max.Y, 9);
        }

        [Fact]
        public void PathArcsAreExactCirclesFlattenedWithinEpsilon()
        {
            // A bulge of a wide polyline: three quarters of a circle of radius 10 around (5, 5),
            // clockwise from 90 degrees down to 180 (the long way round).
            Matrix4D placement = Transformation4D.Translation(5, 5, 0) * Transformation4D.Scaling(10);
            Path4D.Builder builder = new Path4D.Builder();
            builder.MoveTo(new Vector4D(5, 15, 0, 1));
            builder.AddArc(placement, System.Math.PI / 2, System.Math.PI, true);
            builder.End();
            Path4D path = builder.GetPath();
            path.AssertIsValid();

            const double epsilon = 0.01;
            var points = new System.Collections.Generic.List<Point2D>();
            int starts = 0, closes = 0, ends = 0;
            path.Render(epsilon, false, () => starts++, () => closes++, () => ends++, p => points.Add(p.ToPoint2D()), 0);
            Assert.Equal(1, starts);
            Assert.Equal(0, closes);
            Assert.Equal(1, ends);
            Point2D center = new Point2D(5, 5);
            Polyline2D polyline = new Polyline2D(points);
            // The rational curve lies on the circle, so every point does and chords stray by at
            // most epsilon.
            Assert.All(points, p => Assert.Equal(10, (p - center).GetLength(), 9));
            Assert.InRange(MaxChordDeviation(polyline, center, 10), 0, epsilon);
            Assert.True(Point2D.AreApproxEqual(new Point2D(-5, 5), points.Last(), 1e-9));
            // Clockwise from the top through the right and the bottom: x reaches 15, y reaches -5.
            Bounds2D bounds = path.GetBounds2D(1e-6);
            Assert.Equal(15, bounds.Max.X, 5);
            Assert.Equal(-5, bounds.Min.Y, 5);
            Assert.Equal(-5, bounds.Min.X, 5);
        }
    }
}
