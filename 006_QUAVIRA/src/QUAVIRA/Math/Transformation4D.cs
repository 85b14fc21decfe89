using System;

namespace QUAVIRA.Math
{
    /// <summary>
    /// Factory of common <see cref="Matrix4D"/> transformations.
    /// </summary>
    public static class Transformation4D
    {
        public static Matrix4D Translation(double x, double y, double z)
        {
            return new Matrix4D(
                1, 0, 0, x,
                0, 1, 0, y,
                0, 0, 1, z,
                0, 0, 0, 1);
        }

        public static Matrix4D Translation(Vector3D v)
        {
            return Translation(v.X, v.Y, v.Z);
        }

        public static Matrix4D Scaling(double x, double y, double z)
        {
            return new Matrix4D(
                x, 0, 0, 0,
                0, y, 0, 0,
                0, 0, z, 0,
                0, 0, 0, 1);
        }

        public static Matrix4D Scaling(double scale)
        {
            return Scaling(scale, scale, scale);
        }

        /// <summary>
        /// The transform from a coordinate system with the given axes and origin to the one they
        /// are given in: the axes are its columns.
        /// </summary>
        public static Matrix4D GetCoordSystem(Vector3D xAxis, Vector3D yAxis, Vector3D zAxis, Point3D origin)
        {
            return new Matrix4D(
                xAxis.X, yAxis.X, zAxis.X, origin.X,
                xAxis.Y, yAxis.Y, zAxis.Y, origin.Y,
                xAxis.Z, yAxis.Z, zAxis.Z, origin.Z,
                0, 0, 0, 1);
        }

        /// <summary>
        /// The coordinate system of a plane with the given normal by the arbitrary axis
        /// algorithm of drawing files: the X axis is the world Y axis (when the normal is within
        /// 1/64 of the world Z axis) or the world Z axis crossed with the normal; Y completes it.
        /// </summary>
        public static Matrix4D GetArbitraryCoordSystem(Vector3D normal)
        {
            Vector3D zAxis = normal.GetUnit();
            Vector3D xAxis = System.Math.Abs(zAxis.X) < 1.0 / 64 && System.Math.Abs(zAxis.Y) < 1.0 / 64
                ? Vector3D.CrossProduct(Vector3D.YAxis, zAxis).GetUnit()
                : Vector3D.CrossProduct(Vector3D.ZAxis, zAxis).GetUnit();
            Vector3D yAxis = Vector3D.CrossProduct(zAxis, xAxis).GetUnit();
            return GetCoordSystem(xAxis, yAxis, zAxis, Point3D.Zero);
        }

        /// <summary>
        /// Orthographic projection of the box [left, right] x [bottom, top] x [-near, -far] (the
        /// viewer looks along -Z) onto [-1, 1]^3, as OpenGL's glOrtho.
        /// </summary>
        public static Matrix4D GetOrthographicProjectionTransform(double left, double right, double bottom, double top,
            double near, double far)
        {
            return new Matrix4D(
                2 / (right - left), 0, 0, -(right + left) / (right - left),
                0, 2 / (top - bottom), 0, -(top + bottom) / (top - bottom),
                0, 0, -2 / (far - near), -(far + near) / (far - near),
                0, 0, 0, 1);
        }

        /// <summary>
        /// Uniform scaling that fits the box from1-from2 into the box to1-to2 and maps fromCenter
        /// to toCenter. The scale is the largest that fits in every axis where both boxes have an
        /// extent; an axis is mirrored where its two boxes run in opposite directions (so from1
        /// maps towards to1).
        /// </summary>
        public static Matrix4D GetScaleTransform(Point3D from1, Point3D from2, Point3D fromCenter,
            Point3D to1, Point3D to2, Point3D toCenter, out double scale)
        {
            Vector3D from = from2 - from1;
            Vector3D to = to2 - to1;
            scale = double.MaxValue;
            double[] f = { from.X, from.Y, from.Z };
            double[] t = { to.X, to.Y, to.Z };
            double[] sign = { 1, 1, 1 };
            for (int i = 0; i < 3; i++)
            {
                if (f[i] != 0 && t[i] != 0)
                {
                    scale = System.Math.Min(scale, System.Math.Abs(t[i] / f[i]));
                    sign[i] = t[i] / f[i] < 0 ? -1 : 1;
                }
            }
            if (scale == double.MaxValue)
                scale = 1;
            return Translation((Vector3D)toCenter) *
                Scaling(sign[0] * scale, sign[1] * scale, sign[2] * scale) *
                Translation(-(Vector3D)fromCenter);
        }

        /// <summary>
        /// The transform from world coordinates back to the plane that planeToWorld maps the
        /// polygon with the given bounds to. Points off the plane are projected onto it along its
        /// normal, so planeToWorld may flatten Z (and so have no inverse of its own).
        /// </summary>
        public static Matrix4D GetWorldToPlaneTransform(Matrix4D planeToWorld, Bounds2D bounds)
        {
            Point3D origin = planeToWorld.TransformTo3D(bounds.Min);
            Vector3D xAxis = planeToWorld.TransformTo3D(Vector2D.XAxis);
            Vector3D yAxis = planeToWorld.TransformTo3D(Vector2D.YAxis);
            Vector3D zAxis = Vector3D.CrossProduct(xAxis, yAxis).GetUnit();
            Matrix4D planeFrame = new Matrix4D(
                xAxis.X, yAxis.X, zAxis.X, origin.X,
                xAxis.Y, yAxis.Y, zAxis.Y, origin.Y,
                xAxis.Z, yAxis.Z, zAxis.Z, origin.Z,
                0, 0, 0, 1);
            return Translation(bounds.Min.X, bounds.Min.Y, 0) * Scaling(1, 1, 0) * planeFrame.GetInverse();
        }
    }
}
