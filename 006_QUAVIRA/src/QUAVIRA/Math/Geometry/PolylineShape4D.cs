/*
 * Keeps a list of homogeneous polylines and a filled flag, and serves them as a shape. The
 * polylines are stored as given. Transform rewrites their points in place, while GetFlattened and
 * Create build transformed copies. ToShape2D projects every point to 2D, and ToGraphicsPath and
 * ToFlatShape build on it. The nested iterator hands out the points one at a time, transformed as
 * they are read, with a Close after each closed polyline that has points.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;

namespace QUAVIRA.Math.Geometry
{
    /// <summary>
    /// A shape of polylines in homogeneous coordinates, filled or outlined.
    /// </summary>
    [Serializable]
    public class PolylineShape4D : IShape4D
    {
        /// <summary>
        /// The list passed to the constructor, not copied: ToPolylines4D hands out this same list,
        /// and Transform changes its points, so every holder of the list sees those changes.
        /// </summary>
        private readonly IList<Polyline4D> polylines;
        private readonly bool filled;

        public PolylineShape4D(IList<Polyline4D> polylines, bool filled)
        {
            this.polylines = polylines;
            this.filled = filled;
        }

        public bool IsFilled
        {
            get { return filled; }
        }

        public bool IsEmpty
        {
            get { return polylines.Count == 0; }
        }

        /// <summary>
        /// The polylines are already straight, so the flattening epsilon is not used.
        /// </summary>
        public IList<Polyline4D> ToPolylines4D(double shapeFlattenEpsilon)
        {
            return polylines;
        }

        public void Transform(Matrix4D transform)
        {
            // Each point is overwritten with its transformed value, so calling Transform twice
            // applies the matrix twice.
            foreach (Polyline4D polyline in polylines)
            {
                for (int i = 0; i < polyline.Count; i++)
                    polyline[i] = transform.Transform(polyline[i]);
            }
        }

        public InsideTestResult CheckClipping(IClipShape clipper)
        {
            return ClipUtil.IsInside(clipper, this, 0);
        }

        public IShape2D ToShape2D(Matrix4D transform)
        {
            GeneralShape2D shape = new GeneralShape2D();
            foreach (Polyline4D polyline in polylines)
            {
                for (int i = 0; i < polyline.Count; i++)
                {
                    Point2D p = transform.TransformToPoint2D(polyline[i]);
                    // The first point of each polyline starts a subpath and the rest extend it, so
                    // a polyline with one point gives a lone MoveTo.
                    if (i == 0)
                        shape.MoveTo(p);
                    else
                        shape.LineTo(p);
                }
                if (polyline.Closed)
                    shape.Close();
            }
            // Only filled shapes get the winding rule; outlined ones keep the fill mode that
            // GeneralShape2D starts with.
            if (filled)
                shape.FillMode = FillMode.Winding;
            return shape;
        }

        public GraphicsPath ToGraphicsPath(Matrix4D transform)
        {
            return ShapeTool.ToGraphicsPath(ToShape2D(transform));
        }

        /// <summary>
        /// The polylines projected onto the XY plane, placed by the identity.
        /// </summary>
        public FlatShape4D ToFlatShape()
        {
            return new FlatShape4D(ToShape2D(Matrix4D.Identity), filled);
        }

        public void UpdateBounds(Bounds3D bounds, Matrix4D transform)
        {
            foreach (Polyline4D polyline in polylines)
            {
                foreach (Vector4D p in polyline)
                    bounds.Update(transform.Transform(p));
            }
        }

        public IShape4D GetFlattened(ITransformer4D transformer, double shapeFlattenEpsilon)
        {
            // The transformer works on fresh copies, so this shape keeps its points; epsilon is
            // not used.
            return Create(polylines, transformer, filled);
        }

        public ISegment4DIterator CreateIterator(Matrix4D transform)
        {
            return new PolylineIterator(polylines, transform);
        }

        private class PolylineIterator : ISegment4DIterator
        {
            private readonly IList<Polyline4D> polylines;
            private readonly Matrix4D transform;
            /// <summary>
            /// Start before the first point, so the first MoveNext moves onto point 0 of polyline
            /// 0.
            /// </summary>
            private int polylineIndex;
            private int pointIndex = -1;

            public PolylineIterator(IList<Polyline4D> polylines, Matrix4D transform)
            {
                this.polylines = polylines;
                this.transform = transform;
            }

            public bool MoveNext()
            {
                while (polylineIndex < polylines.Count)
                {
                    Polyline4D polyline = polylines[polylineIndex];
                    // After the points of a closed polyline comes its close.
                    if (++pointIndex < polyline.Count + (polyline.Closed && polyline.Count > 0 ? 1 : 0))
                        return true;
                    // The current polyline is done, so go on to the next one. For a closed
                    // polyline with 3 points, MoveNext stops at pointIndex 0, 1, 2 and 3 (the
                    // Close) and moves on at 4. An empty polyline gives nothing, even when closed.
                    polylineIndex++;
                    pointIndex = -1;
                }
                return false;
            }

            public SegmentType Current(Vector4D[] points, int offset)
            {
                Polyline4D polyline = polylines[polylineIndex];
                // Only a closed polyline reaches pointIndex == Count, and a Close fills no point.
                if (pointIndex == polyline.Count)
                    return SegmentType.Close;
                // The matrix is applied on every read, so the stored points stay unchanged.
                points[offset] = transform.Transform(polyline[pointIndex]);
                return pointIndex == 0 ? SegmentType.MoveTo : SegmentType.LineTo;
            }
        }

        /// <summary>
        /// Copies of the polylines with their points transformed by the transformer.
        /// </summary>
        internal static PolylineShape4D Create(IList<Polyline4D> polylines, ITransformer4D transformer, bool filled)
        {
            List<Polyline4D> result = new List<Polyline4D>(polylines.Count);
            foreach (Polyline4D polyline in polylines)
            {
                // The copy takes the point count as its capacity and keeps the Closed flag of the
                // source.
                Polyline4D copy = new Polyline4D(polyline.Count, polyline.Closed);
                foreach (Vector4D p in polyline)
                    copy.Add(transformer.Transform(p));
                result.Add(copy);
            }
            return new PolylineShape4D(result, filled);
        }
    }
}
