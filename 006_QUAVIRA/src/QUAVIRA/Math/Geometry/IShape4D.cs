using System.Collections.Generic;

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
        /// The shape as polylines, curves flattened to within the given distance.
        /// </summary>
        IList<Polyline4D> ToPolylines4D(double shapeFlattenEpsilon);
    }
}
