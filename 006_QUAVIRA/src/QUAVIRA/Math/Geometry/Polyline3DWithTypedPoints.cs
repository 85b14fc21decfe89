using System;
using QUAVIRA.Cad.Drawing;

namespace QUAVIRA.Math.Geometry
{
    /// <summary>
    /// A 3D polyline whose points carry a type (<see cref="Point3DT"/>).
    /// </summary>
    [Serializable]
    public class Polyline3DWithTypedPoints : Polyline<Point3DT>
    {
        public Polyline3DWithTypedPoints(bool closed) : base(closed) { }
    }
}
