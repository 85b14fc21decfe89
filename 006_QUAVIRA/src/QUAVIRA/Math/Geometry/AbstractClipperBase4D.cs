using System;
using System.Collections.Generic;

namespace QUAVIRA.Math.Geometry
{
    /// <summary>
    /// Base of the clippers in homogeneous coordinates.
    /// </summary>
    public abstract class AbstractClipperBase4D : IClipShape
    {
        /// <summary>
        /// The result of a polyline that lies wholly outside.
        /// </summary>
        protected static readonly IList<Polyline4D> PolylinesClippedAway4D = new Polyline4D[0];

        /// <summary>
        /// The result of a segment that lies wholly outside.
        /// </summary>
        protected static readonly IList<Segment4D> SegmentsClippedAway4D = new Segment4D[0];

        public abstract bool IsInside(Vector4D point);

        public abstract InsideTestResult TryIsInside(Bounds3D bounds);

        public abstract IList<Segment4D> Clip(Segment4D segment);

        /// <summary>
        /// The parts of the polyline inside the region; clipped tells whether anything was cut off.
        /// </summary>
        public abstract IList<Polyline4D> Clip(Polyline4D polyline, bool filled, out bool clipped);

        /// <summary>
        /// Move the region by the transform. A clipper placed by a transform (an
        /// <see cref="ITransformedClipper"/>) prepends it; others override this.
        /// </summary>
        public virtual void ApplyTransform(Matrix4D transform)
        {
            ITransformedClipper transformed = this as ITransformedClipper;
            if (transformed == null)
                throw new NotSupportedException();
            transformed.PrependTransform(transform);
        }
    }
}
