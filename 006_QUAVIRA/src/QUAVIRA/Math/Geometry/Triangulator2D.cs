using System;
using System.Collections.Generic;

namespace QUAVIRA.Math.Geometry
{
    /// <summary>
    /// Cuts the region of closed loops (even-odd: a loop inside another is a hole) into
    /// triangles, by joining each hole to its outer loop and clipping ears.
    /// </summary>
    public static class Triangulator2D
    {
        /// <summary>
        /// A triangle by the indices of its corners in the vertex list, counterclockwise. An edge's
        /// fix count is above zero when the edge lies on a loop (Edge0 runs from I0 to I1, Edge1
        /// from I1 to I2, Edge2 from I2 to I0).
        /// </summary>
        public struct Triangle
        {
            public int I0, I1, I2;
            public int Edge0FixCount, Edge1FixCount, Edge2FixCount;

            /// <summary>
            /// Whether the edge from I0 to I1 lies on a loop an odd number of times (so it is a
            /// visible outline edge).
            /// </summary>
            public bool Edge0HasOddFixCount
            {
                get { return (Edge0FixCount & 1) != 0; }
            }

            public bool Edge1HasOddFixCount
            {
                get { return (Edge1FixCount & 1) != 0; }
            }

            public bool Edge2HasOddFixCount
            {
                get { return (Edge2FixCount & 1) != 0; }
            }
        }

        private class Node
        {
            public int Index;
            public Point2D Position;
            public bool EdgeToNextOnLoop;
            public Node Previous, Next;
        }

        public static void Triangulate(IEnumerable<IList<Point2D>> loops, List<Triangle> triangles, List<Point2D> vertices)
        {
            Triangulate(loops, triangles, vertices, 1e-10);
        }

        /// <summary>
        /// Append the loops' points to vertices and the triangles of their region to triangles.
        /// Points closer than epsilon to the one before are dropped.
        /// </summary>
        public static void Triangulate(IEnumerable<IList<Point2D>> loops, List<Triangle> triangles, List<Point2D> vertices,
            double epsilon)
        {
            List<List<Node>> rings = new List<List<Node>>();
            foreach (IList<Point2D> loop in loops)
            {
                List<Node> ring = new List<Node>();
                foreach (Point2D p in loop)
                {
                    if (ring.Count > 0 && (p - ring[ring.Count - 1].Position).GetLength() <= epsilon)
                        continue;
                    ring.Add(new Node { Index = vertices.Count, Position = p, EdgeToNextOnLoop = true });
                    vertices.Add(p);
                }
                while (ring.Count > 1 && (ring[0].Position - ring[ring.Count - 1].Position).GetLength() <= epsilon)
                    ring.RemoveAt(ring.Count - 1);
                if (ring.Count >= 3 && GetArea(ring) != 0)
                    rings.Add(ring);
            }

            // Depth: how many other loops hold the loop; even depths are outer loops.
            int[] depth = new int[rings.Count];
            for (int i = 0; i < rings.Count; i++)
            {
                for (int j = 0; j < rings.Count; j++)
                {
                    if (i != j && IsInside(rings[j], rings[i][0].Position))
                        depth[i]++;
                }
            }
            for (int i = 0; i < rings.Count; i++)
            {
                if (depth[i] % 2 != 0)
                    continue;
                List<Node> outer = Orient(rings[i], true);
                Node head = Link(outer);
                // The holes of this loop: one level deeper and inside it, joined from the right.
                List<List<Node>> holes = new List<List<Node>>();
                for (int j = 0; j < rings.Count; j++)
                {
                    if (depth[j] == depth[i] + 1 && IsInside(rings[i], rings[j][0].Position))
                        holes.Add(Orient(rings[j], false));
                }
                holes.Sort((a, b) => GetMaxX(b).Position.X.CompareTo(GetMaxX(a).Position.X));
                foreach (List<Node> hole in holes)
                {
                    Link(hole);
                    head = Bridge(head, GetMaxX(hole));
                }
                ClipEars(head, triangles);
            }
        }

        private static double GetArea(List<Node> ring)
        {
            double area = 0;
            for (int i = 0; i < ring.Count; i++)
                area += Vector2D.CrossProduct((Vector2D)ring[i].Position, (Vector2D)ring[(i + 1) % ring.Count].Position);
            return 0.5 * area;
        }

        private static List<Node> Orient(List<Node> ring, bool counterclockwise)
        {
            if ((GetArea(ring) > 0) == counterclockwise)
                return ring;
            List<Node> reversed = new List<Node>(ring);
            reversed.Reverse();
            return reversed;
        }

        private static Node Link(List<Node> ring)
        {
            for (int i = 0; i < ring.Count; i++)
            {
                ring[i].Next = ring[(i + 1) % ring.Count];
                ring[(i + 1) % ring.Count].Previous = ring[i];
            }
            return ring[0];
        }

        private static Node GetMaxX(List<Node> ring)
        {
            Node best = ring[0];
            foreach (Node n in ring)
            {
                if (n.Position.X > best.Position.X)
                    best = n;
            }
            return best;
        }

        private static bool IsInside(List<Node> ring, Point2D p)
        {
            bool inside = false;
            for (int i = 0, j = ring.Count - 1; i < ring.Count; j = i++)
            {
                Point2D a = ring[i].Position, b = ring[j].Position;
                if ((a.Y > p.Y) != (b.Y > p.Y) && p.X < (b.X - a.X) * (p.Y - a.Y) / (b.Y - a.Y) + a.X)
                    inside = !inside;
            }
            return inside;
        }

        /// <summary>
        /// Join the hole to the outer ring by two edges (there and back) from the hole's rightmost
        /// point to an outer point it can see: the nearest crossing of a ray to the right decides
        /// the candidate edge, and of the outer points in the triangle so formed the one at the
        /// smallest angle to the ray is taken.
        /// </summary>
        private static Node Bridge(Node outer, Node holePoint)
        {
            Point2D p = holePoint.Position;
            Node best = null;
            double bestX = double.MaxValue;
            Node n = outer;
            do
            {
                Point2D a = n.Position, b = n.Next.Position;
                if ((a.Y <= p.Y && b.Y >= p.Y || b.Y <= p.Y && a.Y >= p.Y) && a.Y != b.Y)
                {
                    double x = a.X + (p.Y - a.Y) * (b.X - a.X) / (b.Y - a.Y);
                    if (x >= p.X && x < bestX)
                    {
                        bestX = x;
                        best = a.X > b.X ? n : n.Next;
                    }
                }
                n = n.Next;
            }
            while (n != outer);
            if (best == null)
                return outer;
            Point2D m = new Point2D(bestX, p.Y);
            Node candidate = best;
            double bestAngle = double.MaxValue;
            n = outer;
            do
            {
                Point2D q = n.Position;
                if (q.X >= p.X && q != m && (n == best || IsInTriangle(p, m, best.Position, q)))
                {
                    double angle = System.Math.Abs(System.Math.Atan2(q.Y - p.Y, q.X - p.X));
                    if (angle < bestAngle || angle == bestAngle && q.X < candidate.Position.X)
                    {
                        bestAngle = angle;
                        candidate = n;
                    }
                }
                n = n.Next;
            }
            while (n != outer);
            // Duplicate both ends: candidate -> hole point ... around the hole ... -> hole point
            // copy -> candidate copy -> on around the outer ring.
            Node candidateCopy = new Node { Index = candidate.Index, Position = candidate.Position, EdgeToNextOnLoop = candidate.EdgeToNextOnLoop };
            Node holeCopy = new Node { Index = holePoint.Index, Position = holePoint.Position, EdgeToNextOnLoop = false };
            Node afterCandidate = candidate.Next;
            Node beforeHole = holePoint.Previous;
            candidate.EdgeToNextOnLoop = false;
            candidate.Next = holePoint;
            holePoint.Previous = candidate;
            beforeHole.Next = holeCopy;
            holeCopy.Previous = beforeHole;
            holeCopy.Next = candidateCopy;
            candidateCopy.Previous = holeCopy;
            candidateCopy.Next = afterCandidate;
            afterCandidate.Previous = candidateCopy;
            return candidate;
        }

        private static bool IsInTriangle(Point2D a, Point2D b, Point2D c, Point2D p)
        {
            double d1 = Vector2D.CrossProduct(b - a, p - a);
            double d2 = Vector2D.CrossProduct(c - b, p - b);
            double d3 = Vector2D.CrossProduct(a - c, p - c);
            bool hasNegative = d1 < 0 || d2 < 0 || d3 < 0;
            bool hasPositive = d1 > 0 || d2 > 0 || d3 > 0;
            return !(hasNegative && hasPositive);
        }

        private static void ClipEars(Node head, List<Triangle> triangles)
        {
            int count = 0;
            Node n = head;
            do
            {
                count++;
                n = n.Next;
            }
            while (n != head);
            int stall = 0;
            while (count > 3 && stall < count)
            {
                Node a = n.Previous, b = n, c = n.Next;
                if (IsEar(a, b, c))
                {
                    Emit(a, b, c, triangles);
                    a.Next = c;
                    c.Previous = a;
                    a.EdgeToNextOnLoop = false;
                    count--;
                    stall = 0;
                    n = c;
                }
                else
                {
                    n = n.Next;
                    stall++;
                }
            }
            // What is left is a triangle, or a ring that no ear can be cut from (degenerate
            // input), which is fanned.
            Node first = n;
            for (Node m = first.Next; m.Next != first; m = m.Next)
                Emit(first, m, m.Next, triangles);
        }

        private static bool IsEar(Node a, Node b, Node c)
        {
            if (Vector2D.CrossProduct(b.Position - a.Position, c.Position - b.Position) <= 0)
                return false;
            for (Node m = c.Next; m != a; m = m.Next)
            {
                if (m.Position != a.Position && m.Position != b.Position && m.Position != c.Position &&
                    IsInTriangle(a.Position, b.Position, c.Position, m.Position))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Add the triangle; an edge lies on a loop when it joins ring neighbours by a loop edge.
        /// </summary>
        private static void Emit(Node a, Node b, Node c, List<Triangle> triangles)
        {
            triangles.Add(new Triangle
            {
                I0 = a.Index,
                I1 = b.Index,
                I2 = c.Index,
                Edge0FixCount = a.Next == b && a.EdgeToNextOnLoop ? 1 : 0,
                Edge1FixCount = b.Next == c && b.EdgeToNextOnLoop ? 1 : 0,
                Edge2FixCount = c.Next == a && c.EdgeToNextOnLoop ? 1 : 0
            });
        }
    }
}
