namespace QUAVIRA.Math.Geometry
{
    /// <summary>
    /// A clipper whose region is given in its own space and placed by a transform.
    /// </summary>
    public interface ITransformedClipper
    {
        /// <summary>
        /// The transform from the clipper's space to the space of the clipped geometry.
        /// </summary>
        Matrix4D Transform { get; }

        Matrix4D InverseTransform { get; }

        /// <summary>
        /// Apply the transformation after the present one.
        /// </summary>
        void PrependTransform(Matrix4D transformation);
    }
}
