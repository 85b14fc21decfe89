using System;

namespace QUAVIRA.Math.Geometry
{
    /// <summary>
    /// 3D line segment.
    /// </summary>
    [Serializable]
    public struct Segment3D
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

        /// <summary>
        /// The box around the segment grown by delta on every side; a point's box when the
        /// segment has no length.
        /// </summary>
        public IBounds3D GetExpandedBounds(double delta)
        {
            Vector3D direction = GetDelta().GetUnit();
            if (direction == Vector3D.Zero)
                return Start.GetExpandedBounds(delta);
            Vector3D other = System.Math.Abs(direction.X) < 0.9 ? Vector3D.XAxis : Vector3D.YAxis;
            Vector3D side = Vector3D.CrossProduct(direction, other).GetUnit();
            Vector3D up = Vector3D.CrossProduct(direction, side);
            return new OrientedBox3D(Start - delta * (direction + side + up),
                GetDelta() + 2 * delta * direction, 2 * delta * side, 2 * delta * up);
        }

        public override string ToString()
        {
            return Start + " - " + End;
        }
    }
}
