using System;
using System.Collections.Generic;
using QUAVIRA;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Drawing
{
    /// <summary>
    /// An IClippingTransformer for clipping and transforming shapes in model space.
    /// </summary>
    public class ModelSpaceClippingTransformer : IClippingTransformer, ICloneable
    {
        /// <summary>
        /// Creates one.
        /// </summary>
        /// <param name="matrix">Total transform matrix from model to device space.</param>
        /// <param name="matrix3D">Total transform matrix from object to model space.</param>
        /// <param name="clipper">Clipper in model space.</param>
        /// <param name="maxStepError">Max step error used for polyline approximations clipping.</param>
        /// <param name="clippingCoplanarityTolerance">The clipping coplanarity tolerance.</param>
        internal ModelSpaceClippingTransformer(Matrix4D matrix, Matrix3D matrix3D, IClipShape clipper, double maxStepError,
            double clippingCoplanarityTolerance)
        {
            m_matrix = matrix;
            m_matrix3D = matrix3D;
            m_lineTypeScaler = LineTypeScalerFactory.CreateLineTypeScaler(matrix3D);
            m_clipper = clipper;
            m_maxStepError = maxStepError;
            m_clippingCoplanarityTolerance = clippingCoplanarityTolerance;
        }

        /// <summary>
        /// Creates one.
        /// </summary>
        /// <param name="matrix">Transform matrix.</param>
        /// <param name="clipper">Clipper in model space.</param>
        /// <param name="maxStepError">Max step error used for polyline approximations clipping.</param>
        /// <param name="clippingCoplanarityTolerance">The clipping coplanarity tolerance.</param>
        internal ModelSpaceClippingTransformer(Matrix4D matrix, IClipShape clipper, double maxStepError,
            double clippingCoplanarityTolerance)
            : this(matrix, new Matrix3D(matrix.M00, matrix.M01, matrix.M02, matrix.M10, matrix.M11, matrix.M12,
            matrix.M20, matrix.M21, matrix.M22), clipper, maxStepError, clippingCoplanarityTolerance)
        {}

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="matrix">Transform matrix.</param>
        /// <param name="matrix3D">Total transform matrix from object to model space.</param>
        /// <param name="lineTypeScaler">Line type scaler.</param>
        /// <param name="clipper">Clipper in model space.</param>
        /// <param name="maxStepError">Max step error used for polyline approximations clipping.</param>
        /// <param name="clippingCoplanarityTolerance">The clipping coplanarity tolerance.</param>
        private ModelSpaceClippingTransformer(Matrix4D matrix, Matrix3D matrix3D, ILineTypeScaler lineTypeScaler,
            IClipShape clipper, double maxStepError, double clippingCoplanarityTolerance)
        {
            m_matrix = matrix;
            m_matrix3D = matrix3D;
            m_lineTypeScaler = lineTypeScaler;
            m_clipper = clipper;
            m_maxStepError = maxStepError;
            m_clippingCoplanarityTolerance = clippingCoplanarityTolerance;
        }

        // IClippingTransformer implementation
        public object Clone()
        {
            // Only the clipper is cloned, because SetPreTransform mutates it through
            // ApplyTransform; a shared clipper would let a pre-transform on one copy move the
            // other's clip region. The clipper must implement ICloneable<IClipShape>, or this cast
            // throws.
            return new ModelSpaceClippingTransformer(m_matrix, m_matrix3D, m_lineTypeScaler,
                 ((ICloneable<IClipShape>)m_clipper).Clone(), m_maxStepError,
                m_clippingCoplanarityTolerance);
        }

        public Matrix4D Matrix
        {
            get { return m_matrix; }
        }

        public Matrix3D Matrix3D
        {
            get { return m_matrix3D; }
        }

        public ILineTypeScaler LineTypeScaler
        {
            get { return m_lineTypeScaler; }
        }

        /// <summary>
        /// Returns null when the point lies outside the clip region; the inside test runs in model
        /// space, before the device transform.
        /// </summary>
        public Vector4D? Transform(Point3D v)
        {
            Vector4D v4 = v;
            if (!m_clipper.IsInside(v4))
                return null;
            return m_matrix.Transform(v4);
        }

        public IList<Segment4D> Transform(Segment3D segment)
        {
            Segment4D s = new Segment4D(segment.Start, segment.End);
            IList<Segment4D> result = new List<Segment4D>();
            // The clipper may return zero, one or several pieces; only their endpoints are mapped
            // to device space.
            foreach (Segment4D clipped in m_clipper.Clip(s))
                result.Add(new Segment4D(m_matrix.Transform(clipped.Start), m_matrix.Transform(clipped.End)));
            return result;
        }

        public IList<Polyline4D> Transform(Polyline3D polyline, bool filled)
        {
            Polyline4D p = new Polyline4D(polyline.Count, polyline.Closed);
            foreach (Point3D v in polyline)
                p.Add(v);
            bool becameEmpty;
            // The becameEmpty flag is ignored; an empty clip result simply yields an empty list.
            IList<Polyline4D> clippedPolylines = m_clipper.Clip(p, filled, out becameEmpty);
            return TransformPolylines(clippedPolylines, m_matrix);
        }

        internal static IList<Polyline4D> TransformPolylines(IList<Polyline4D> polylines, Matrix4D matrix)
        {
            List<Polyline4D> result = new List<Polyline4D>(polylines.Count);
            foreach (Polyline4D polyline in polylines)
            {
                // Points are overwritten in place, so the polylines passed in are mutated and
                // returned, not copied.
                for (int i = polyline.Count - 1; i >= 0; --i)
                    polyline[i] = matrix.Transform(polyline[i]);
                result.Add(polyline);
            }
            return result;
        }

        public IShape4D Transform(IShape4D shape)
        {
            // A fully inside shape is transformed in place and the same instance is returned.
            // Outside or empty shapes become the shared NullShape4D.
            InsideTestResult t = shape.CheckClipping(m_clipper);
            switch (t)
            {
                case InsideTestResult.Inside:
                    shape.Transform(m_matrix);
                    return shape;
                case InsideTestResult.Outside:
                case InsideTestResult.None:
                    return NullShape4D.Instance;
                default:
                    // Partly inside shapes are flattened to polylines with the max step error,
                    // clipped, then rebuilt as a polyline shape.
                    IList<Polyline4D> polylines = shape.ToPolylines4D(m_maxStepError);
                    List<Polyline4D> allClippedPolylines = new List<Polyline4D>(polylines.Count);
                    for (int i = 0, n = polylines.Count; i < n; ++i)
                    {
                        bool becameEmpty;
                        allClippedPolylines.AddRange(m_clipper.Clip(polylines[i], shape.IsFilled, out becameEmpty));
                    }
                    PolylineShape4D result = new PolylineShape4D(allClippedPolylines, shape.IsFilled);
                    ((IShape4D)result).Transform(m_matrix);
                    return result;
            }
        }

        // ModelSpaceClippingTransformer specific members

        public void SetPreTransform(Matrix4D preTransform)
        {
            // Post-multiplying applies the pre-transform first, so incoming geometry is treated as
            // pre-transform space before the model-to-device mapping.
            m_matrix *= preTransform;
            bool invertible;
            Matrix4D preTransformInverse = preTransform.GetInverse(out invertible);
            // The clipper stays in the space of the incoming geometry, so it is moved by the
            // inverse of the pre-transform. A singular pre-transform (a text or block of zero
            // size) collapses what it draws to less than a plane; the clipper can't be taken
            // into that space and stays as it is.
            if (invertible)
                m_clipper.ApplyTransform(preTransformInverse);
            m_matrix3D *= new Matrix3D(preTransform.M00, preTransform.M01, preTransform.M02, preTransform.M10, preTransform.M11, preTransform.M12,
                                       preTransform.M20, preTransform.M21, preTransform.M22);
            // The scaler is derived from m_matrix3D, so it must be rebuilt after every change to
            // it.
            m_lineTypeScaler = LineTypeScalerFactory.CreateLineTypeScaler(m_matrix3D);
        }

        public InsideTestResult TryIsInside(Bounds3D bounds)
        {
            return m_clipper.TryIsInside(bounds);
        }

        public InsideTestResult IsInside(IShape4D shape, out bool transformedShape)
        {
            // This test never transforms the shape, so the flag is always false.
            transformedShape = false;
            return ClipUtil.IsInside(m_clipper, shape, m_clippingCoplanarityTolerance);
        }

        private Matrix4D m_matrix;
        private Matrix3D m_matrix3D;
        private ILineTypeScaler m_lineTypeScaler;
        private readonly IClipShape m_clipper;
        private double m_maxStepError;
        private double m_clippingCoplanarityTolerance;
    }
}
