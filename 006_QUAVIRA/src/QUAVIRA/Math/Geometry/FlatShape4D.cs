/*
 * Holds a 2D shape, a fill flag and a 4D transform that places the shape in space. Transform
 * composes new transforms onto the left of the stored one, so they act after earlier ones. Every
 * output (polylines, 2D shape, graphics path, iterator, bounds) uses the caller's transform times
 * the stored one, so the caller's transform acts last. Flattening goes through ShapeTool and
 * PolylineShape4D.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;

namespace QUAVIRA.Math.Geometry
{
    /// <summary>
    /// A 2D shape placed in space by a transform, filled or outlined.
    /// </summary>
    [Serializable]
    public class FlatShape4D : IShape4D
    {
        private readonly IShape2D shape;
        /// <summary>
        /// Not readonly, because Transform replaces it with a composed matrix.
        /// </summary>
        private Matrix4D transformation;
        private readonly bool filled;

        public FlatShape4D(IShape2D shape, bool filled)
            : this(shape, Matrix4D.Identity, filled)
        {
        }

        public FlatShape4D(IShape2D shape, Matrix4D transformation, bool filled)
        {
            this.shape = shape;
            this.transformation = transformation;
            this.filled = filled;
        }

        /// <summary>
        /// The shape in its own plane.
        /// </summary>
        public IShape2D FlatShape
        {
            get { return shape; }
        }

        /// <summary>
        /// The transform from the shape's plane into space.
        /// </summary>
        public Matrix4D Transformation
        {
            get { return transformation; }
        }

        public bool IsFilled
        {
            get { return filled; }
        }

        public bool IsEmpty
        {
            get { return !shape.HasSegments; }
        }

        public IList<Polyline4D> ToPolylines4D(double shapeFlattenEpsilon)
        {
            return ShapeTool.ToPolylines4D(shape, transformation, shapeFlattenEpsilon);
        }

        public void Transform(Matrix4D transform)
        {
            // Left multiplication makes the new transform act after the existing one:
            // Transform(T1) and then Transform(T2) give T2 * T1 * original.
            transformation = transform * transformation;
        }

        public InsideTestResult CheckClipping(IClipShape clipper)
        {
            // The tolerance comes from the untransformed flat shape.
            return ClipUtil.IsInside(clipper, this, ShapeTool.GetBoundsEpsilon(shape));
        }

        public IShape2D ToShape2D(Matrix4D transform)
        {
            return ShapeTool.Transform(shape, transform * transformation);
        }

        public GraphicsPath ToGraphicsPath(Matrix4D transform)
        {
            return ShapeTool.ToGraphicsPath(ToShape2D(transform));
        }

        public FlatShape4D ToFlatShape()
        {
            return this;
        }

        public void UpdateBounds(Bounds3D bounds, Matrix4D transform)
        {
            Bounds2D bounds2D = new Bounds2D();
            shape.AddToBounds(bounds2D);
            // A shape with no points leaves the bounds as they were instead of adding a point.
            if (!bounds2D.Initialized)
                return;
            // The extremes of a plane figure lie at the corners of its bounding rectangle for an
            // affine transform.
            Matrix4D m = transform * transformation;
            // All four corners are needed because a rotation can carry any corner to an extreme,
            // so Min and Max alone could miss two.
            bounds.Update(m.TransformTo4D(bounds2D.Min));
            bounds.Update(m.TransformTo4D(bounds2D.Max));
            bounds.Update(m.TransformTo4D(new Point2D(bounds2D.Min.X, bounds2D.Max.Y)));
            bounds.Update(m.TransformTo4D(new Point2D(bounds2D.Max.X, bounds2D.Min.Y)));
        }

        public IShape4D GetFlattened(ITransformer4D transformer, double shapeFlattenEpsilon)
        {
            // The flattened polylines are already placed in space, so the result keeps the fill
            // flag but not this transform.
            return PolylineShape4D.Create(ToPolylines4D(shapeFlattenEpsilon), transformer, filled);
        }

        public ISegment4DIterator CreateIterator(Matrix4D transform)
        {
            return new ShapeTool.Segment4DIterator(shape.CreateIterator(), transform * transformation);
        }
    }
}
