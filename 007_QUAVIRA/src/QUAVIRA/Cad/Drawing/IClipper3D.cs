using System.Collections.Generic;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Math.Geometry
{
    /// <summary>
    /// 3 dimensional clipper.
    /// </summary>
    public interface IClipper3D
    {
        /// <summary>
        /// Tries to check whether the bounds are inside (wholly or partially) the clipping bounds.
        /// This test involves a Matrix4D transformation.
        /// </summary>
        /// <param name="bounds">Bounds.</param>
        /// <returns>Whether the bounds are inside.</returns>
        InsideTestResult TryIsInside(Bounds3D bounds);

        /// <summary>
        /// Is the point inside (or on the boundary)?
        /// This test does not involve a transformation.
        /// </summary>
        /// <param name="point">Point.</param>
        /// <returns>Whether the point is inside.</returns>
        bool IsInside(Point3D point);

        /// <summary>
        /// Clips a line segment.
        /// </summary>
        /// <param name="segment">Segment.</param>
        /// <returns>Clipped segments.</returns>
        IList<Segment3D> Clip(Segment3D segment);

        /// <summary>
        /// Clips the polygon. If the polygon is not clipped at all, the original polygon is
        /// returned.
        /// </summary>
        /// <param name="polygon">Polygon to clip.</param>
        /// <param name="subjectClipped">Whether the subject (polygon) is clipped.</param>
        /// <returns>The polygon clipped.</returns>
        IList<IList<Point3D>> ClipPolygon(IList<Point3D> polygon, out bool subjectClipped);

        /// <summary>
        /// Clips a 2D polygon that planeToWorld places in space; the result is in the polygon's
        /// plane again.
        /// </summary>
        IList<IList<Point2D>> ClipPolygon(IList<Point2D> polygon, Bounds2D polygonBounds, Matrix4D planeToWorld, out bool subjectClipped);

        /// <summary>
        /// Clips the polyline.
        /// </summary>
        /// <param name="polyline">Polyline to clip.</param>
        /// <param name="clippedPolyline">The clipped polyline.</param>
        InsideTestResult Clip(ClippedPolyline3D polyline, out ClippedPolyline3D clippedPolyline);

        /// <summary>
        /// Clips the polyline into the parts inside.
        /// </summary>
        /// <param name="polyline">Polyline to clip.</param>
        /// <param name="clippedPolylines">The parts inside.</param>
        InsideTestResult Clip(Polyline3D polyline, out IList<Polyline3D> clippedPolylines);
    }
}
