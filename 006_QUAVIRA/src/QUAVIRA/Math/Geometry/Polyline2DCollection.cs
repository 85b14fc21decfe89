using System;
using System.Collections.Generic;

namespace QUAVIRA.Math.Geometry
{
    /// <summary>
    /// A list of 2D polylines, such as the subpaths of a flattened shape.
    /// </summary>
    [Serializable]
    public class Polyline2DCollection : List<Polyline2D>
    {
    }
}
