using System;
using System.Collections.Generic;

namespace QUAVIRA.Math.Geometry
{
    /// <summary>
    /// A box spanned from Origin by three edge vectors (not necessarily axis aligned).
    /// </summary>
    [Serializable]
    public struct OrientedBox3D : IBounds3D
    {
        public Point3D Origin;
        public Vector3D XAxis;
        public Vector3D YAxis;
        public Vector3D ZAxis;

        public OrientedBox3D(Point3D origin, Vector3D xAxis, Vector3D yAxis, Vector3D zAxis)
        {
            Origin = origin;
            XAxis = xAxis;
            YAxis = yAxis;
            ZAxis = zAxis;
        }

        /// <summary>
        /// The box over the rectangle of the bounds in the plane z = zMin, height high (along Z).
        /// </summary>
        public OrientedBox3D(Bounds2D bounds, double zMin, double height)
            : this(new Point3D(bounds.Min, zMin), new Vector3D(bounds.Delta.X, 0, 0), new Vector3D(0, bounds.Delta.Y, 0),
                new Vector3D(0, 0, height))
        {
        }

        /// <summary>
        /// The axis aligned box around the points; the empty bounds when there are none.
        /// </summary>
        public static IBounds3D FromPoints(IEnumerable<Point3D> points)
        {
            Bounds3D bounds = new Bounds3D();
            bounds.Update(points);
            if (!bounds.Initialized)
                return EmptyBounds3D.Instance;
            Vector3D delta = bounds.Delta;
            return new OrientedBox3D(bounds.Min, new Vector3D(delta.X, 0, 0), new Vector3D(0, delta.Y, 0), new Vector3D(0, 0, delta.Z));
        }

        public IList<Point3D> GetCorners()
        {
            List<Point3D> corners = new List<Point3D>(8);
            CollectCorners(corners.Add);
            return corners;
        }

        public void CollectCorners(IList<Point3D> points)
        {
            CollectCorners(points.Add);
        }

        public void CollectCorners(List<Point3D> points)
        {
            CollectCorners(points.Add);
        }

        public void CollectCorners(Matrix4D transform, IList<Point3D> points)
        {
            CollectCorners(p => points.Add(transform.Transform(p)));
        }

        public void CollectCorners(Matrix4D transform, Action<Point3D> addPoint)
        {
            CollectCorners(p => addPoint(transform.Transform(p)));
        }

        public void CollectCorners(Action<Point3D> addPoint)
        {
            for (int i = 0; i < 8; i++)
            {
                Point3D p = Origin;
                if ((i & 1) != 0) p += XAxis;
                if ((i & 2) != 0) p += YAxis;
                if ((i & 4) != 0) p += ZAxis;
                addPoint(p);
            }
        }

        /// <summary>
        /// The box grown by delta on every side, along its own axes; a zero axis grows in a
        /// direction square to the others.
        /// </summary>
        public IBounds3D GetExpandedBounds(double delta)
        {
            Vector3D[] axes = { XAxis, YAxis, ZAxis };
            Vector3D[] units = new Vector3D[3];
            for (int i = 0; i < 3; i++)
                units[i] = axes[i].GetUnit();
            for (int i = 0; i < 3; i++)
            {
                if (units[i] == Vector3D.Zero)
                    units[i] = GetSquareDirection(units[(i + 1) % 3], units[(i + 2) % 3]);
            }
            Point3D origin = Origin - delta * (units[0] + units[1] + units[2]);
            return new OrientedBox3D(origin, axes[0] + 2 * delta * units[0], axes[1] + 2 * delta * units[1],
                axes[2] + 2 * delta * units[2]);
        }

        /// <summary>
        /// A unit vector square to the given ones (which may be zero).
        /// </summary>
        private static Vector3D GetSquareDirection(Vector3D a, Vector3D b)
        {
            Vector3D cross = Vector3D.CrossProduct(a, b);
            if (cross != Vector3D.Zero)
                return cross.GetUnit();
            Vector3D known = a != Vector3D.Zero ? a : b;
            if (known == Vector3D.Zero)
                return Vector3D.XAxis;
            Vector3D other = System.Math.Abs(known.X) < 0.9 ? Vector3D.XAxis : Vector3D.YAxis;
            return Vector3D.CrossProduct(known, other).GetUnit();
        }

        /// <summary>
        /// The length of the diagonal.
        /// </summary>
        public double GetLength()
        {
            return (XAxis + YAxis + ZAxis).GetLength();
        }

        public IBounds3D GetTransformedBounds(Matrix4D transform)
        {
            return new OrientedBox3D(transform.Transform(Origin), transform.Transform(XAxis),
                transform.Transform(YAxis), transform.Transform(ZAxis));
        }

        public double GetVolume()
        {
            return System.Math.Abs(Vector3D.DotProduct(XAxis, Vector3D.CrossProduct(YAxis, ZAxis)));
        }

        /// <summary>
        /// Whether the point lies in the box, each axis widened by precision times its length.
        /// </summary>
        public bool IsInside(Point3D point, double precision)
        {
            Vector3D v = point - Origin;
            foreach (Vector3D axis in new[] { XAxis, YAxis, ZAxis })
            {
                double lengthSquared = axis.GetLengthSquared();
                if (lengthSquared == 0)
                    continue;
                double t = Vector3D.DotProduct(v, axis) / lengthSquared;
                if (t < -precision || t > 1 + precision)
                    return false;
            }
            return true;
        }

        public Point3D UnspecifiedCornerPosition
        {
            get { return Origin; }
        }
    }
}
