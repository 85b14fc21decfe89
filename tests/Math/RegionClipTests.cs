/*
 * Checks polygon boolean operations and triangulation by area. Two overlapping squares are united,
 * intersected and subtracted, and a square with a square hole is triangulated. A shoelace helper
 * gives signed areas, so it also checks that every triangle winds counterclockwise.
 */
using System.Collections.Generic;
using System.Linq;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;
using Xunit;

namespace QUAVIRA.Tests.Math
{
    public class RegionClipTests
    {
        private static Polygon2D Square(double x, double y, double size)
        {
            return new Polygon2D(new[] { new Point2D(x, y), new Point2D(x + size, y), new Point2D(x + size, y + size), new Point2D(x, y + size) });
        }

        /// <summary>
        /// Shoelace formula: half the sum of the cross products of consecutive vertices, wrapping
        /// from the last vertex to the first. Counterclockwise loops give a positive area.
        /// </summary>
        private static double Area(IList<Point2D> polygon)
        {
            double area = 0;
            for (int i = 0; i < polygon.Count; i++)
                area += Vector2D.CrossProduct((Vector2D)polygon[i], (Vector2D)polygon[(i + 1) % polygon.Count]);
            return area / 2;
        }

        [Fact]
        public void OverlappingRegionsCombineAndTriangulate()
        {
            // Two 2x2 squares overlapping in a 1x1 square: union 7, intersection 1, difference 3.
            var a = new[] { Square(0, 0, 2) };
            var b = new[] { Square(1, 1, 2) };
            IList<Polygon2D> union = GarlaviaClipper2D.Clip(GarlaviaClipOperation.Union, a, false, b, PolygonFillMode.NonZero);
            Assert.Single(union);
            // Each square keeps 3 of its corners, since (2, 2) and (1, 1) fall inside the other
            // square. Adding the 2 crossing points (2, 1) and (1, 2) gives 8.
            Assert.Equal(8, union[0].Count);
            Assert.Equal(7, Area(union[0]), 9);
            Assert.Equal(1, GarlaviaClipper2D.Clip(GarlaviaClipOperation.Intersection, a, false, b, PolygonFillMode.NonZero).Sum(Area), 9);
            Assert.Equal(3, GarlaviaClipper2D.Clip(GarlaviaClipOperation.Difference, a, false, b, PolygonFillMode.NonZero).Sum(Area), 9);

            // A square with a square hole: the triangles cover the ring, and the edges on the
            // loops are marked.
            var triangles = new List<Triangulator2D.Triangle>();
            var vertices = new List<Point2D>();
            Triangulator2D.Triangulate(new IList<Point2D>[] { Square(0, 0, 4), Square(1, 1, 2) }, triangles, vertices);
            // The two loops have 8 vertices and one hole, which gives 8 triangles. They must cover
            // 16 - 4 = 12.
            Assert.Equal(8, triangles.Count);
            Assert.Equal(12, triangles.Sum(t => Area(new[] { vertices[t.I0], vertices[t.I1], vertices[t.I2] })), 9);
            Assert.All(triangles, t => Assert.True(Area(new[] { vertices[t.I0], vertices[t.I1], vertices[t.I2] }) > 0));
            // The fix counts sum to 8, the number of edges on the outer and inner loops.
            Assert.Equal(8, triangles.Sum(t => t.Edge0FixCount + t.Edge1FixCount + t.Edge2FixCount));
        }
    }
}
