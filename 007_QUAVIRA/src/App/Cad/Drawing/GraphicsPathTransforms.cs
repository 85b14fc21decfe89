/*
 * Applies transforms to GraphicsPath objects without changing the input path: appending a
 * transformed copy to another path, warping a copy through a 4D matrix, rebuilding a path from
 * transformed points, and growing 3D bounds from transformed box corners.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Drawing
{
	internal static class GraphicsPathTransforms
    {
        public static void AppendPath(GraphicsPath target, GraphicsPath source, Matrix transform)
        {
            if (source.PointCount == 0)
            {
                return;
            }
            // Transforming a clone leaves source unchanged, and connect: false keeps the copy a
            // separate figure in target.
            GraphicsPath graphicsPath = (GraphicsPath)source.Clone();
            graphicsPath.Transform(transform);
            target.AddPath(graphicsPath, connect: false);
        }

        public static GraphicsPath WarpPath(GraphicsPath path, Matrix4D transform)
        {
            GraphicsPath graphicsPath = (GraphicsPath)path.Clone();
            RectangleF bounds = path.GetBounds();
            // Corners go in the order top-left, top-right, bottom-left, bottom-right, which is the
            // order Warp expects for its destination points.
            PointF[] array = new PointF[4]
            {
                bounds.Location,
                new PointF(bounds.Right, bounds.Top),
                new PointF(bounds.Left, bounds.Bottom),
                new PointF(bounds.Right, bounds.Bottom)
            };
            for (int i = 0; i < array.Length; i++)
            {
                Point2D point2D = new Point2D(array[i].X, array[i].Y);
                point2D = transform.TransformTo2D(point2D);
                array[i] = new PointF((float)point2D.X, (float)point2D.Y);
            }
            // Only the four corners pass through the 4D matrix, and the perspective warp places
            // every interior point from them.
            graphicsPath.Warp(array, bounds, identityMatrix, WarpMode.Perspective);
            return graphicsPath;
        }

        public static GraphicsPath TransformPathPoints(GraphicsPath path, Matrix4D transform)
        {
            PointF[] pathPoints = path.PathPoints;
            for (int i = 0; i < pathPoints.Length; i++)
            {
                PointF pointF = pathPoints[i];
                Point2D point2D = new Point2D(pointF.X, pointF.Y);
                point2D = transform.TransformTo2D(point2D);
                pathPoints[i] = new PointF((float)point2D.X, (float)point2D.Y);
            }
            // Reusing the original point types and fill mode keeps the figure and curve structure
            // while only coordinates change.
            return new GraphicsPath(pathPoints, path.PathTypes, path.FillMode);
        }

        /// <summary>
        /// Passed to Warp so that no extra 2D transform is applied after warping.
        /// </summary>
        private static readonly Matrix identityMatrix = new Matrix();

        public static void ExpandBounds(Bounds3D bounds3D, GraphicsPath path, Matrix4D transform)
        {
            if (path.PointCount == 0)
            {
                return;
            }
            RectangleF bounds = path.GetBounds();
            PointF[] array = new PointF[4]
            {
                bounds.Location,
                new PointF(bounds.Right, bounds.Top),
                new PointF(bounds.Left, bounds.Bottom),
                new PointF(bounds.Right, bounds.Bottom)
            };
            // Only the bounding-box corners, at z = 0, are transformed, so the bounds cover the
            // transformed rectangle, not the exact path.
            for (int num = 3; num >= 0; num--)
            {
                Point3D point3D = new Point3D(array[num].X, array[num].Y, 0.0);
                point3D = transform.Transform(point3D);
                bounds3D.Update(point3D);
            }
        }
    }
}
