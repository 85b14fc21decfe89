/*
 * Treats a 3D segment as bounds: its corners are its two end points and its volume is zero. Its
 * transformed bounds are the segment between the transformed ends. A point is inside when it lies
 * within a distance of the nearest point of the segment. Expanded bounds are an oriented box
 * around it, or a point's box when the segment has no length.
 */
using System;
using System.Collections.Generic;

namespace QUAVIRA.Math.Geometry
{
    /// <summary>
    /// 3D line segment.
    /// </summary>
    [Serializable]
    public struct Segment3D : IBounds3D
    {
        public Point3D Start;
        public Point3D End;

        public Segment3D(Point3D start, Point3D end)
        {
            Start = start;
            End = end;
        }

        public Vector3D GetDelta()
        {
            return End - Start;
        }

        public void CollectCorners(IList<Point3D> points)
        {
            points.Add(Start);
            points.Add(End);
        }

        public void CollectCorners(List<Point3D> points)
        {
            // The cast picks the IList overload. Without it, this call would resolve to the same
            // method and recurse.
            CollectCorners((IList<Point3D>)points);
        }

        public void CollectCorners(Matrix4D transform, IList<Point3D> points)
        {
            points.Add(transform.Transform(Start));
            points.Add(transform.Transform(End));
        }

        public void CollectCorners(Action<Point3D> addPoint)
        {
            addPoint(Start);
            addPoint(End);
        }

        public void CollectCorners(Matrix4D transform, Action<Point3D> addPoint)
        {
            addPoint(transform.Transform(Start));
            addPoint(transform.Transform(End));
        }

        public IList<Point3D> GetCorners()
        {
            return new Point3D[] { Start, End };
        }

        public double GetLength()
        {
            return GetDelta().GetLength();
        }

        public IBounds3D GetTransformedBounds(Matrix4D transform)
        {
            // Both end points go through the matrix and make a new segment.
            return new Segment3D(transform.Transform(Start), transform.Transform(End));
        }

        public double GetVolume()
        {
            return 0;
        }

        /// <summary>
        /// Whether the point lies within precision of the segment.
        /// </summary>
        public bool IsInside(Point3D point, double precision)
        {
            Vector3D d = GetDelta();
            double lengthSquared = d.GetLengthSquared();
            // t is the projection of the point onto the line, clamped to [0, 1]. For Start
            // (0,0,0), End (2,0,0) and point (3,1,0): t = 6/4 = 1.5, clamped to 1, so the nearest
            // point is (2,0,0) and the distance is 1.
            double t = lengthSquared == 0 ? 0 : System.Math.Max(0, System.Math.Min(1, Vector3D.DotProduct(point - Start, d) / lengthSquared));
            return (point - (Start + t * d)).GetLength() <= precision;
        }

        public Point3D UnspecifiedCornerPosition
        {
            get { return Start; }
        }

        /// <summary>
        /// The box around the segment grown by delta on every side; a point's box when the
        /// segment has no length.
        /// </summary>
        public IBounds3D GetExpandedBounds(double delta)
        {
            Vector3D direction = GetDelta().GetUnit();
            // A segment with no length is caught by its unit direction being zero.
            if (direction == Vector3D.Zero)
                return Start.GetExpandedBounds(delta);
            // Pick a helper axis that is not nearly parallel to the direction, so the cross
            // product below is not near zero.
            Vector3D other = System.Math.Abs(direction.X) < 0.9 ? Vector3D.XAxis : Vector3D.YAxis;
            Vector3D side = Vector3D.CrossProduct(direction, other).GetUnit();
            // Direction and side are perpendicular unit vectors, so up is a unit vector across
            // both.
            Vector3D up = Vector3D.CrossProduct(direction, side);
            // For (0,0,0) to (4,0,0) with delta 1, the axes are direction X, side Z and up -Y. The
            // corner is (-1,1,-1), with edges (6,0,0), (0,0,2) and (0,-2,0), so the box spans x
            // -1..5, y -1..1 and z -1..1.
            return new OrientedBox3D(Start - delta * (direction + side + up),
                GetDelta() + 2 * delta * direction, 2 * delta * side, 2 * delta * up);
        }

        public override string ToString()
        {
            return Start + " - " + End;
        }
    }
}
