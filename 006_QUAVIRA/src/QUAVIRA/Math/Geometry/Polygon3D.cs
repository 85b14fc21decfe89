using System;
using System.Collections.Generic;

namespace QUAVIRA.Math.Geometry
{
    /// <summary>
    /// A closed 3D polygon: its points in order, the last joined to the first.
    /// </summary>
    [Serializable]
    public class Polygon3D : List<Point3D>
    {
        public Polygon3D(IEnumerable<Point3D> points)
            : base(points)
        {
        }
    }
}
