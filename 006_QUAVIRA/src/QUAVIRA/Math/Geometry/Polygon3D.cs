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

        /// <summary>
        /// The points of the plane z = 0.
        /// </summary>
        public Polygon3D(IEnumerable<Point2D> points)
        {
            foreach (Point2D p in points)
                Add(p);
        }

        public Polygon3D(int capacity)
            : base(capacity)
        {
        }

        /// <summary>
        /// The points of the plane z = 0 transformed.
        /// </summary>
        public Polygon3D(Matrix4D transform, IEnumerable<Point2D> points)
        {
            foreach (Point2D p in points)
                Add(transform.TransformTo3D(p));
        }

        /// <summary>
        /// The points transformed.
        /// </summary>
        public Polygon3D(Matrix4D transform, IEnumerable<Point3D> points)
        {
            foreach (Point3D p in points)
                Add(transform.Transform(p));
        }

        /// <summary>
        /// The plane of the polygon, its normal by Newell's method (so it turns with the
        /// polygon's orientation); none when the polygon encloses no area.
        /// </summary>
        public Plane3D? GetPlane()
        {
            Vector3D normal = Vector3D.Zero;
            Vector3D sum = Vector3D.Zero;
            for (int i = 0; i < Count; i++)
            {
                Point3D a = this[i], b = this[(i + 1) % Count];
                normal += new Vector3D((a.Y - b.Y) * (a.Z + b.Z), (a.Z - b.Z) * (a.X + b.X), (a.X - b.X) * (a.Y + b.Y));
                sum += (Vector3D)a;
            }
            if (normal.GetLength() == 0)
                return null;
            return new Plane3D(normal, (Point3D)(sum / Count));
        }

        /// <summary>
        /// The polygon transformed into the XY plane (Z dropped).
        /// </summary>
        public Polygon2D GetProjection2D(Matrix4D transform)
        {
            Polygon2D result = new Polygon2D(Count);
            foreach (Point3D p in this)
                result.Add(transform.TransformTo2D(p));
            return result;
        }
    }
}
