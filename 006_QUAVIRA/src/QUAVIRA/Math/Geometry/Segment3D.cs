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

        public override string ToString()
        {
            return Start + " - " + End;
        }
    }
}
