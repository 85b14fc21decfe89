using System;
using System.Collections.Generic;
using System.IO;

namespace QUAVIRA.Math.Geometry;

/// <summary>
/// A closed 2D polygon: its points in order, the last joined to the first.
/// </summary>
/// <remarks>
/// The nested boolean operation helpers stand in Polygon2D.BooleanOperations.cs,
/// Polygon2D.BooleanOperationsObsolete.cs and Polygon2D.SweepHelpers.cs.
/// </remarks>
[Serializable]
public partial class Polygon2D : List<Point2D>, IShape2D
{
    public Polygon2D()
    {
    }

    public Polygon2D(int capacity)
        : base(capacity)
    {
    }

    public Polygon2D(IEnumerable<Point2D> points)
        : base(points)
    {
    }

    /// <summary>
    /// A polygon has segments once it has two points.
    /// </summary>
    public bool HasSegments
    {
        get { return Count > 1; }
    }

    public ISegment2DIterator CreateIterator()
    {
        return new SegmentIterator(this);
    }

    public void AddToBounds(Bounds2D bounds)
    {
        bounds.Update(this);
    }

    public Bounds2D GetBounds()
    {
        Bounds2D bounds = new Bounds2D();
        bounds.Update(this);
        return bounds;
    }

    /// <summary>
    /// The convex hull of the points.
    /// </summary>
    public static Polygon2D GetConvexHull(IList<Point2D> points)
    {
        Point2D[] copy = new Point2D[points.Count];
        points.CopyTo(copy, 0);
        return ConvexHull2D.FromUnorderedPoints(copy);
    }

    /// <summary>
    /// Whether the point lies inside, by the even-odd rule: a ray from the point to the right
    /// crosses the boundary an odd number of times.
    /// </summary>
    public bool IsInside(Point2D p)
    {
        bool inside = false;
        int count = Count;
        if (count < 3)
            return false;
        Point2D a = this[count - 1];
        for (int i = 0; i < count; i++)
        {
            Point2D b = this[i];
            // Each edge counts when it straddles the horizontal through p (half open, so a vertex
            // on that line is counted once) and crosses it right of p.
            if ((b.Y > p.Y) != (a.Y > p.Y))
            {
                double x = b.X + (p.Y - b.Y) * (a.X - b.X) / (a.Y - b.Y);
                if (p.X < x)
                    inside = !inside;
            }
            a = b;
        }
        return inside;
    }

    /// <summary>
    /// Write the point count and the coordinates; <see cref="Read"/> reads them back.
    /// </summary>
    public void Write(BinaryWriter w)
    {
        w.Write((uint)Count);
        foreach (Point2D p in this)
        {
            w.Write(p.X);
            w.Write(p.Y);
        }
    }

    public static Polygon2D Read(BinaryReader r)
    {
        int count = checked((int)r.ReadUInt32());
        Polygon2D polygon = new Polygon2D(count);
        for (int i = 0; i < count; i++)
        {
            double x = r.ReadDouble();
            polygon.Add(new Point2D(x, r.ReadDouble()));
        }
        return polygon;
    }

    /// <summary>
    /// Hands out MoveTo for the first point, LineTo for the others and Close.
    /// </summary>
    private class SegmentIterator : ISegment2DIterator
    {
        private readonly Polygon2D polygon;
        private int index = -1;

        public SegmentIterator(Polygon2D polygon)
        {
            this.polygon = polygon;
        }

        public bool MoveNext()
        {
            if (polygon.Count == 0 || index >= polygon.Count)
                return false;
            index++;
            return true;
        }

        public SegmentType Current(Point2D[] points, int offset)
        {
            if (index == polygon.Count)
                return SegmentType.Close;
            points[offset] = polygon[index];
            return index == 0 ? SegmentType.MoveTo : SegmentType.LineTo;
        }
    }
}
