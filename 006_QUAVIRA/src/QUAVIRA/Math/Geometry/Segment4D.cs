/*
 * Holds the two homogeneous end points of a segment as public fields, without checks, and prints
 * them as "start - end".
 */
using System;

namespace QUAVIRA.Math.Geometry
{
    /// <summary>
    /// A line segment in homogeneous coordinates.
    /// </summary>
    [Serializable]
    public struct Segment4D
    {
        public Vector4D Start;
        public Vector4D End;

        public Segment4D(Vector4D start, Vector4D end)
        {
            Start = start;
            End = end;
        }

        public override string ToString()
        {
            return Start + " - " + End;
        }
    }
}
