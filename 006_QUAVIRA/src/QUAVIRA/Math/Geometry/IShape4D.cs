using System.Collections.Generic;
using System.Drawing.Drawing2D;

namespace QUAVIRA.Math.Geometry
{
    /// <summary>
    /// A shape in homogeneous coordinates, given as polylines.
    /// </summary>
    public interface IShape4D
    {
        /// <summary>
        /// Whether the shape's inside is filled, not just its outline drawn.
        /// </summary>
        bool IsFilled { get; }

        /// <summary>
        /// Whether the shape has no segment at all.
        /// </summary>
        bool IsEmpty { get; }

        /// <summary>
        /// The shape as polylines, curves flattened to within the given distance.
        /// </summary>
        IList<Polyline4D> ToPolylines4D(double shapeFlattenEpsilon);

        /// <summary>
        /// Transform the shape in place: transform acts after its present placement.
        /// </summary>
        void Transform(Matrix4D transform);

        /// <summary>
        /// How the shape lies with regard to the clipper's region.
        /// </summary>
        InsideTestResult CheckClipping(IClipShape clipper);

        /// <summary>
        /// The shape transformed and projected onto the XY plane.
        /// </summary>
        IShape2D ToShape2D(Matrix4D transform);

        GraphicsPath ToGraphicsPath(Matrix4D transform);

        /// <summary>
        /// The shape as a 2D shape with the transform that places it.
        /// </summary>
        FlatShape4D ToFlatShape();

        /// <summary>
        /// Extend the bounds with the shape transformed.
        /// </summary>
        void UpdateBounds(Bounds3D bounds, Matrix4D transform);

        /// <summary>
        /// The shape flattened to polylines within epsilon and transformed by the transformer.
        /// </summary>
        IShape4D GetFlattened(ITransformer4D transformer, double shapeFlattenEpsilon);

        /// <summary>
        /// Iterate the segments of the shape transformed.
        /// </summary>
        ISegment4DIterator CreateIterator(Matrix4D transform);
    }
}
