using System.Collections.Generic;

namespace QUAVIRA.Math.Geometry
{
    /// <summary>
    /// A clip region in homogeneous coordinates that points, segments, polylines and bounds are
    /// tested against and cut at.
    /// </summary>
    public interface IClipShape : IClipper4D
    {
        /// <summary>
        /// Is the point inside (or on the boundary)?
        /// </summary>
        bool IsInside(Vector4D point);

        /// <summary>
        /// Whether the bounds lie inside, outside or on both sides of the region.
        /// </summary>
        InsideTestResult TryIsInside(Bounds3D bounds);

        /// <summary>
        /// The parts of the segment inside the region.
        /// </summary>
        IList<Segment4D> Clip(Segment4D segment);

        /// <summary>
        /// Move the region by the transform.
        /// </summary>
        void ApplyTransform(Matrix4D transform);
    }
}
