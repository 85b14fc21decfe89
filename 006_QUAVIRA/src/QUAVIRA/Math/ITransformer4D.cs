namespace QUAVIRA.Math
{
    /// <summary>
    /// Maps points in homogeneous coordinates, such as into a device's space.
    /// </summary>
    public interface ITransformer4D
    {
        Matrix4D Matrix { get; }

        Vector4D Transform(Vector4D point);

        /// <summary>
        /// The point transformed and divided by its weight.
        /// </summary>
        Point3D TransformToPoint3D(Vector4D point);
    }
}
