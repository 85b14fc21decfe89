namespace QUAVIRA.Math
{
    /// <summary>
    /// Factory of transformations of the plane as homogeneous <see cref="Matrix3D"/> matrices.
    /// </summary>
    public static class Transformation3D
    {
        public static Matrix3D Translation(double x, double y)
        {
            return new Matrix3D(
                1, 0, x,
                0, 1, y,
                0, 0, 1);
        }

        /// <summary>
        /// Counterclockwise rotation about the origin by the angle in radians.
        /// </summary>
        public static Matrix3D Rotate(double angle)
        {
            double c = System.Math.Cos(angle);
            double s = System.Math.Sin(angle);
            return new Matrix3D(
                c, -s, 0,
                s, c, 0,
                0, 0, 1);
        }
    }
}
