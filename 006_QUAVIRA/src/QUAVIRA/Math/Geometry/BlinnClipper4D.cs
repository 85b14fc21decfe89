using System;
using System.Collections.Generic;

namespace QUAVIRA.Math.Geometry
{
    /// <summary>
    /// Clips in homogeneous coordinates to the unit cube of a <see cref="BlinnClipper3D"/> (with
    /// optional front and back planes) or to a set of planes. Points are divided by their weight
    /// before the test, so the weights must be positive. The region can be moved by a transform.
    /// </summary>
    public class BlinnClipper4D : AbstractClipperBase4D
    {
        private readonly BlinnClipper3D clipper;
        private Matrix4D toRegion = Matrix4D.Identity;
        private Matrix4D fromRegion = Matrix4D.Identity;

        public BlinnClipper4D(bool clipFront, bool clipBack)
        {
            clipper = new BlinnClipper3D(clipFront, clipBack);
        }

        /// <summary>
        /// Clip to the side of each plane that its normal points away from.
        /// </summary>
        public BlinnClipper4D(ICollection<ClipPlane> clipPlanes)
        {
            BlinnClipper3D.ClipPlane[] planes = new BlinnClipper3D.ClipPlane[clipPlanes.Count];
            int i = 0;
            foreach (ClipPlane plane in clipPlanes)
                planes[i++] = plane.Plane;
            clipper = new BlinnClipper3D(planes);
        }

        public override bool IsInside(Vector4D point)
        {
            return clipper.IsInside(toRegion.TransformToPoint3D(point));
        }

        public override InsideTestResult TryIsInside(Bounds3D bounds)
        {
            if (!bounds.Initialized)
                return InsideTestResult.None;
            Bounds3D regionBounds = new Bounds3D();
            Point3D min = bounds.Min, max = bounds.Max;
            for (int i = 0; i < 8; i++)
            {
                Point3D corner = new Point3D((i & 1) == 0 ? min.X : max.X, (i & 2) == 0 ? min.Y : max.Y, (i & 4) == 0 ? min.Z : max.Z);
                regionBounds.Update(toRegion.TransformToPoint3D(new Vector4D(corner)));
            }
            return clipper.TryIsInside(regionBounds);
        }

        public override IList<Segment4D> Clip(Segment4D segment)
        {
            IList<Segment3D> clipped = clipper.Clip(new Segment3D(
                toRegion.TransformToPoint3D(segment.Start), toRegion.TransformToPoint3D(segment.End)));
            if (clipped.Count == 0)
                return SegmentsClippedAway4D;
            List<Segment4D> result = new List<Segment4D>(clipped.Count);
            foreach (Segment3D s in clipped)
                result.Add(new Segment4D(fromRegion.TransformTo4D(s.Start), fromRegion.TransformTo4D(s.End)));
            return result;
        }

        public override IList<Polyline4D> Clip(Polyline4D polyline, bool filled, out bool clipped)
        {
            IList<Polyline3D> pieces = clipper.Clip(ToRegion(polyline), filled, out clipped);
            if (pieces.Count == 0)
                return PolylinesClippedAway4D;
            List<Polyline4D> result = new List<Polyline4D>(pieces.Count);
            foreach (Polyline3D piece in pieces)
                result.Add(new Polyline4D(piece.Closed, fromRegion, piece));
            return result;
        }

        /// <summary>
        /// Clip the polyline and hand each piece inside to addClippedPolyline.
        /// </summary>
        public void Clip(Polyline4D polyline, bool filled, Action<Polyline4D> addClippedPolyline)
        {
            clipper.Clip(ToRegion(polyline), filled,
                piece => addClippedPolyline(new Polyline4D(piece.Closed, fromRegion, piece)));
        }

        /// <summary>
        /// Move the region by the transform.
        /// </summary>
        public override void ApplyTransform(Matrix4D transform)
        {
            fromRegion = transform * fromRegion;
            toRegion = fromRegion.GetInverse();
        }

        private Polyline3D ToRegion(Polyline4D polyline)
        {
            Polyline3D result = new Polyline3D(polyline.Count, polyline.Closed);
            foreach (Vector4D p in polyline)
                result.Add(toRegion.TransformToPoint3D(p));
            return result;
        }

        /// <summary>
        /// A plane through a point; the side the normal points to is clipped away, as with
        /// <see cref="BlinnClipper3D.ClipPlane"/>.
        /// </summary>
        public class ClipPlane
        {
            public ClipPlane(Vector3D normal, Point3D point)
            {
                Plane = new BlinnClipper3D.ClipPlane(normal, point);
            }

            internal BlinnClipper3D.ClipPlane Plane { get; }
        }
    }
}
