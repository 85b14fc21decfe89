using System;

namespace QUAVIRA.Math.Geometry
{
    /// <summary>
    /// A plane: the points p with Normal . p = Distance, the normal of unit length.
    /// </summary>
    [Serializable]
    public struct Plane3D
    {
        public Vector3D Normal;
        public double Distance;

        /// <summary>
        /// The plane through the point with the given normal (made unit).
        /// </summary>
        public Plane3D(Vector3D normal, Point3D point)
        {
            Normal = normal.GetUnit();
            Distance = Vector3D.DotProduct(Normal, (Vector3D)point);
        }

        public Plane3D(Vector3D normal, double distance)
        {
            Normal = normal.GetUnit();
            Distance = distance;
        }
    }
}
