/*
 * Tests three clippers. GarlaviaClipper2DT cuts tagged polylines against a polygon region and
 * interpolates their tags. BlinnClipper3D clips segments, polylines and plane polygons to an
 * axis-aligned box. VattiClipper2I is driven one event at a time. The Sweep helpers rebuild the
 * sweep's setup step by step: they add each polygon's edges, sort the vertices, chain them and
 * queue the first local minimum. Single tests can then pop events one by one and inspect the
 * active edges and output paths between them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using QUAVIRA.Math;
using QUAVIRA.Math.Exact;
using QUAVIRA.Math.Exact.Geometry;
using QUAVIRA.Math.Geometry;
using Xunit;

namespace QUAVIRA.Tests.Math
{
    public class ClipTests
    {
        // An L shape: the notch at the upper right lies outside.
        private static readonly IList<Polygon2D> LShape = new[]
        {
            new Polygon2D(new[]
            {
                new Point2D(0, 0), new Point2D(40, 0), new Point2D(40, 10),
                new Point2D(10, 10), new Point2D(10, 30), new Point2D(0, 30)
            })
        };

        // The tag is the x where the point was made, so interpolated tags show in the result.
        private static Polyline2DT<DoubleValue> Line(bool closed, params double[] xy)
        {
            Polyline2DT<DoubleValue> line = new Polyline2DT<DoubleValue>(closed);
            for (int i = 0; i < xy.Length; i += 2)
                line.Add(new Point2DT<DoubleValue>(new Point2D(xy[i], xy[i + 1]), new DoubleValue(xy[i])));
            return line;
        }

        private static string[] Clip(Polyline2DT<DoubleValue> line)
        {
            // Clips the one polyline against the fixed L region under the non-zero rule and writes
            // each resulting piece as space-separated x,y/tag points, so tests compare pieces as
            // strings in the order Clip returns them.
            return GarlaviaClipper2DT<DoubleValue>.Clip(LShape, new[] { line }, PolygonFillMode.NonZero)
                .Select(piece => string.Join(" ", piece.Select(p => p.X + "," + p.Y + "/" + p.Tag))).ToArray();
        }

        // The sweep VattiClipper2I.Clip sets up for these subject polygons (x, y pairs), its first
        // scan line queued.
        private static VattiClipper2I.Sweep Sweep(params int[][] polygons)
        {
            // With an empty clip list, every polygon given here is a subject.
            return Sweep(new int[0][], polygons);
        }

        // The same with clip polygons too.
        private static VattiClipper2I.Sweep Sweep(int[][] clip, params int[][] subject)
        {
            List<VattiClipper2I.SweepVertex> vertices = new List<VattiClipper2I.SweepVertex>();
            // Clip polygons come first, then subjects, each read as x, y pairs. The flag is 1 for
            // clip and 2 for subject. clip.Contains compares array references, so the set is
            // chosen by which array a polygon came in, not by its coordinates.
            foreach (int[] xy in clip.Concat(subject))
                VattiClipper2I.AddPolygonEdges(new Polygon2I(Enumerable.Range(0, xy.Length / 2)
                    .Select(i => new Point2I(xy[2 * i], xy[2 * i + 1]))), clip.Contains(xy) ? (byte)1 : (byte)2, vertices);
            // Sorting fixes the vertex order, and the loop below links each vertex to the next, so
            // vertices[0] heads the chain given to EnqueueLocalMinima.
            vertices.Sort();
            for (int i = 0; i + 1 < vertices.Count; i++)
                vertices[i].Next = vertices[i + 1];
            VattiClipper2I.Sweep sweep = new VattiClipper2I.Sweep();
            // Nothing is executed here; events only run when Run or RunNextEvent pops them.
            sweep.EventQueue.EnqueueLocalMinima(vertices[0]);
            return sweep;
        }

        private static void RunNextEvent(VattiClipper2I.Sweep sweep)
        {
            // Pops the earliest event and executes it against the same queue and sweep, so an
            // event can queue later ones.
            sweep.EventQueue.PopNext().Execute(sweep.EventQueue, sweep);
        }

        [Fact]
        public void PolylinesKeepThePartsInsideThePolygon()
        {
            // At y = 5 the line crosses the L's bottom bar, x 0 to 40, so it is cut at both ends,
            // and the cut points get tags 0 and 40, interpolated from the end tags -10 and 50.
            Assert.Equal(new[] { "0,5/0 40,5/40" }, Clip(Line(false, -10, 5, 50, 5)));
            // At y = 20 only the upright, x 0 to 10, is inside.
            Assert.Equal(new[] { "0,20/0 10,20/10" }, Clip(Line(false, -10, 20, 50, 20)));
            // Both ends lie in the bar, so the line comes back whole with its own tags.
            Assert.Equal(new[] { "2,2/2 30,5/30" }, Clip(Line(false, 2, 2, 30, 5)));
            // The segment from (20,20) to (30,25) lies wholly in the notch, so no piece is left.
            Assert.Empty(Clip(Line(false, 20, 20, 30, 25)));
            // Down into the notch and up again: two pieces, cut on the notch's edges.
            Assert.Equal(new[] { "5,0/5 5,25/5 10,20/10", "20,10/20 25,5/25 25,10/25" },
                Clip(Line(false, 5, -5, 5, 25, 25, 5, 25, 25)));
        }

        [Fact]
        public void ClosedPolylineIsCutWhereItLeavesAndJoinedAcrossItsStart()
        {
            // The square from 5 to 20 leaves the region at (20,10) and comes back in at (10,20),
            // the notch's edges. The outside corner (20,20) is dropped, and the inside run, which
            // wraps past the start (5,5), comes back as one open piece from (10,20) to (20,10).
            Assert.Equal(new[] { "10,20/10 5,20/5 5,5/5 20,5/20 20,10/20" },
                Clip(Line(true, 5, 5, 20, 5, 20, 20, 5, 20)));
        }

        [Fact]
        public void ClipperKeepsItsRegionForSeveralSubjectsAndTellsWhetherItCut()
        {
            // The clipper holds the 0 to 10 square as its region, so one instance clips each later
            // subject; the out flag reports whether that call cut anything.
            GarlaviaClipper2DT<DoubleValue> clipper = new GarlaviaClipper2DT<DoubleValue>(
                new[] { (IList<Point2DT<DoubleValue>>)Line(true, 0, 0, 10, 0, 10, 10, 0, 10) }, PolygonFillMode.NonZero);
            bool clipped;
            Polyline2DT<DoubleValue> cut = Assert.Single(clipper.Clip(new[] { Line(false, -5, 5, 15, 5) }, out clipped));
            Assert.True(clipped);
            Assert.Equal(new[] { 0.0, 10.0 }, cut.Select(p => p.X));
            // The segment from (2,2) to (8,3) lies inside the square, so it keeps its two points
            // and the flag is false.
            Assert.Equal(2, Assert.Single(clipper.Clip(new[] { Line(false, 2, 2, 8, 3) }, out clipped)).Count);
            Assert.False(clipped);
        }

        [Fact]
        public void SegmentsAreClippedToTheViewBox()
        {
            // The box spans -1 to 1 on each axis.
            BlinnClipper3D clipper = new BlinnClipper3D(-1, 1, -1, 1, -1, 1, true, true);
            // The segment follows y = (x + 2) / 4, so at x = -1 it is at y = 0.25 and at x = 1 it
            // is at y = 0.75.
            Segment3D clipped = Assert.Single(clipper.Clip(new Segment3D(new Point3D(-2, 0, 0), new Point3D(2, 1, 0))));
            Assert.True(Point3D.AreApproxEqual(new Point3D(-1, 0.25, 0), clipped.Start, 1e-12));
            Assert.True(Point3D.AreApproxEqual(new Point3D(1, 0.75, 0), clipped.End, 1e-12));
            // Both ends have x at least 2, beyond the box's x = 1 face, so nothing is kept.
            Assert.Empty(clipper.Clip(new Segment3D(new Point3D(2, 2, 0), new Point3D(3, 0, 0))));
            // A point lying on the faces y = -1 and z = 1 counts as inside, while z = 1.5 is
            // outside.
            Assert.True(clipper.IsInside(new Point3D(0.5, -1, 1)));
            Assert.False(clipper.IsInside(new Point3D(0, 0, 1.5)));
        }

        [Fact]
        public void ClippedPolylineDrawsOnlyItsPartInsideTheViewBox()
        {
            // From outside the box to its centre: only the piece from the box's side is drawn.
            BlinnClipper3D clipper = new BlinnClipper3D(-1, 1, -1, 1, -1, 1, true, true);
            ClippedPolyline3D clipped;
            // BothSides tells that the polyline has parts in and out of the box; the out value
            // holds what is kept.
            Assert.Equal(InsideTestResult.BothSides, clipper.Clip(
                new ClippedPolyline3D(new Polyline3D(false, new Point3D(-2, 0, 0), new Point3D(0, 0, 0))), out clipped));
            Polyline3D piece = Assert.Single(clipped.ToPolylines());
            // The part from x = -2 to the x = -1 face is cut off, leaving the piece from -1 to the
            // centre.
            Assert.Equal(new[] { -1.0, 0.0 }, piece.Select(p => p.X));
        }

        [Fact]
        public void PolygonInAPlaneIsClippedAndMappedBackToThePlane()
        {
            // The square (0,0)-(4,4) of a plane lifted to z = 0.5 and shifted by (-2, -2): the
            // unit box keeps its middle, (1,1)-(3,3) in plane coordinates.
            BlinnClipper3D clipper = new BlinnClipper3D(-1, 1, -1, 1, -1, 1, true, true);
            Polygon2D square = new Polygon2D(new[] { new Point2D(0, 0), new Point2D(4, 0), new Point2D(4, 4), new Point2D(0, 4) });
            bool clipped;
            // The transformation moves x and y by -2, so the plane's 0 to 4 becomes -2 to 2. The
            // box keeps -1 to 1, with z = 0.5 inside, and that maps back to 1 to 3 in plane
            // coordinates.
            IList<IList<Point2D>> result = clipper.ClipPolygon(square, square.GetBounds(),
                Transformation4D.Translation(-2, -2, 0.5), out clipped);
            Assert.True(clipped);
            Bounds2D bounds = new Bounds2D();
            bounds.Update(Assert.Single(result));
            Assert.True(Point2D.AreApproxEqual(new Point2D(1, 1), bounds.Min, 1e-12));
            Assert.True(Point2D.AreApproxEqual(new Point2D(3, 3), bounds.Max, 1e-12));
        }

        [Fact]
        public void SweepRunsEveryScanLineOfTwoStackedTrianglesAndEndsWithNoActiveEdges()
        {
            // Two triangles, with minima at (0,0) and (30,20).
            VattiClipper2I.Sweep sweep = Sweep(new[] { 0, 0, 10, 10, -10, 10 }, new[] { 30, 20, 40, 30, 20, 30 });
            sweep.Run();
            // After Run the queue and the active list are both empty, so every bound put in was
            // also taken out.
            Assert.Empty(sweep.ActiveEdges);
            Assert.Equal(0, sweep.EventQueue.Count);
        }

        [Fact]
        public void TwoMinimaOnOneScanLineAddTheirFourBoundsOnce()
        {
            VattiClipper2I.Sweep sweep = Sweep(new[] { 0, 0, 10, 10, -10, 10 }, new[] { 30, 0, 40, 10, 20, 10 });
            // Events are popped while the front one has Order 0, which both minima, at y = 0,
            // carry. Each minimum adds two bounds, and the Distinct count shows no edge went in
            // twice.
            while (sweep.EventQueue.First().Order == 0)
                RunNextEvent(sweep);
            Assert.Equal(4, sweep.ActiveEdges.Count);
            Assert.Equal(4, sweep.ActiveEdges.Select(active => active.Edge).Distinct().Count());
        }

        [Fact]
        public void BoundsLeavingOnePointKeepTheActiveEdgesInXOrderOnLaterScanLines()
        {
            // The second triangle's minimum, (0,5), lies inside the first one.
            VattiClipper2I.Sweep sweep = Sweep(new[] { 0, 0, 20, 20, -20, 20 }, new[] { 0, 5, 10, 15, -10, 15 });
            // The first event handles the minimum at y = 0. CurrentY is set to 5 by hand before
            // the event for (0,5) runs.
            RunNextEvent(sweep);
            sweep.CurrentY = 5;
            RunNextEvent(sweep);
            // At y = 5 the first triangle's bounds, of slope 1, are at x = -5 and 5, and both new
            // bounds start at 0, so the list must read -5, 0, 0, 5.
            Assert.Equal(new[] { -5.0, 0, 0, 5 }, sweep.ActiveEdges.Select(active => active.Edge.GetXAt(5)));
        }

        [Fact]
        public void LocalMinimumStartsOneOutputPathAtItsPointHeldByBothItsBounds()
        {
            VattiClipper2I.Sweep sweep = Sweep(new[] { 5, 0, 15, 10, -5, 10 });
            RunNextEvent(sweep);
            // Evaluate is non-public, so it is called through reflection once the minimum's bounds
            // are in.
            typeof(VattiClipper2I.Sweep).GetMethod("Evaluate", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(sweep, null);
            Assert.NotNull(sweep.ActiveEdges[0].Output);
            Assert.Same(sweep.ActiveEdges[0].Output, sweep.ActiveEdges[1].Output);
            // The shared path holds only the minimum's point.
            Assert.Equal(new[] { new Point2I(5, 0) }, sweep.ActiveEdges[0].Output);
        }

        [Fact]
        public void RunningEdgesCrossedInsideTheOtherSetHoldThePathTheyStart()
        {
            // The subject rectangle's bottom, y = 5, crosses the clip triangle's bounds at x = -5 and 5.
            VattiClipper2I.Sweep sweep = Sweep(new[] { new[] { 0, 0, 20, 20, -20, 20 } }, new[] { -20, 5, 20, 5, 20, 30, -20, 30 });
            RunNextEvent(sweep);
            sweep.CurrentY = 5;
            RunNextEvent(sweep);
            // At y = 5 the active order is the rectangle's left side (-20), the triangle's left
            // bound (-5), its right bound (5) and the rectangle's right side (20). Indexes 1 and 2
            // are therefore the triangle's bounds, and both hold the path along the rectangle's
            // bottom between them.
            Assert.Equal(new[] { new Point2I(-5, 5), new Point2I(5, 5) }, sweep.ActiveEdges[1].Output);
            Assert.Same(sweep.ActiveEdges[1].Output, sweep.ActiveEdges[2].Output);
        }

        [Fact]
        public void BoundGoesOnPastAHorizontalStepWithTheSlopedEdgeAboveIt()
        {
            // The right bound rises from (0,0) to (5,5), steps right to (8,5) and rises to (10,10).
            VattiClipper2I.Sweep sweep = Sweep(new[] { 0, 0, 5, 5, 8, 5, 10, 10, -10, 10 });
            RunNextEvent(sweep);
            RunNextEvent(sweep);
            // After the minimum and the event at y = 5, the bound has gone past the horizontal
            // step onto the edge from (8,5) to (10,10), whose DeltaY is 5. No horizontal edge
            // stays active, and the next event is at the tops, y = 10.
            Assert.Contains(sweep.ActiveEdges, active => active.Edge.BottomX == 8 && active.Edge.DeltaY == 5);
            Assert.DoesNotContain(sweep.ActiveEdges, active => active.Edge.DeltaY == 0);
            Assert.Equal(10, sweep.EventQueue.First().Order);
        }

        [Fact]
        public void JoiningTwoOutputPathsHandsTheJoinedPathToTheOtherEndOfTheFirst()
        {
            // The sweep is built by hand: two pairs of bounds with minima at (0,0) and (20,0),
            // each pair given its own path.
            VattiClipper2I.Sweep sweep = new VattiClipper2I.Sweep();
            VattiClipper2I.ActiveEdge[] edges = new[]
            {
                new VattiClipper2I.ActiveEdge { Edge = new VattiClipper2I.Edge(0, 0, -5, 10) },
                new VattiClipper2I.ActiveEdge { Edge = new VattiClipper2I.Edge(0, 0, 5, 10) },
                new VattiClipper2I.ActiveEdge { Edge = new VattiClipper2I.Edge(20, 0, 15, 10) },
                new VattiClipper2I.ActiveEdge { Edge = new VattiClipper2I.Edge(20, 0, 25, 10) }
            };
            sweep.ActiveEdges.AddRange(edges);
            sweep.CreateOutPath(edges[0], edges[1], new Point2I(0, 0));
            sweep.CreateOutPath(edges[2], edges[3], new Point2I(20, 0));
            // Joining at the inner pair, edges 1 and 2, appends the second path to the first; the
            // outer ends, edges 0 and 3, then share the joined path.
            sweep.JoinOutPaths(edges[1], edges[2]);
            Assert.Same(edges[3].Output, edges[0].Output);
            Assert.Equal(new[] { new Point2I(0, 0), new Point2I(20, 0) }, edges[0].Output);
        }

        [Fact]
        public void EdgeXOnAScanLineHoldsForCoordinatesInTheTensOfThousands()
        {
            // The edge rises with slope 1, so x at y = 50000 is 50000. Products such as 60000 ×
            // 50000 = 3,000,000,000 exceed Int32.MaxValue, 2,147,483,647, so this checks that
            // GetXAt copes with such values.
            Assert.Equal(50000, new VattiClipper2I.Edge(0, 0, 60000, 60000).GetXAt(50000));
        }
    }
}
