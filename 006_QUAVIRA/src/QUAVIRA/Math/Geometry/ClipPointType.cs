using System;

namespace QUAVIRA.Math.Geometry
{
    /// <summary>
    /// How a point of a clipped polyline is reached: Move or Line give the segment that starts there,
    /// Dot marks a lone visible point, and the IsClipIntersection bit marks points made by the
    /// clipper.
    /// </summary>
    [Flags]
    public enum ClipPointType : byte
    {
        None = 0,
        /// <summary>Start a new piece here.</summary>
        Move = 1,
        /// <summary>Draw a line from the previous point to here.</summary>
        Line = 2,
        /// <summary>A lone point.</summary>
        Dot = 4,
        /// <summary>The point was made by the clipper where the polyline crosses the clip boundary.</summary>
        IsClipIntersection = 8,
        IsNotClipIntersectionMask = Move | Line | Dot
    }
}
