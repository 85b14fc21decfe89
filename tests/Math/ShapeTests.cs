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
    }
}
