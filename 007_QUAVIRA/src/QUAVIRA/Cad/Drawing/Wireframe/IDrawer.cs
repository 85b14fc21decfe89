using System.Collections.Generic;
using QUAVIRA.Cad.Drawing.GDI;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Drawing;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Drawing.Wireframe
{
    /// <summary>
    /// Drawer.
    /// </summary>
    public interface IDrawer
    {
        #region Graphics state

        /// <summary>
        /// Sets the color.
        /// </summary>
        /// <param name="color">New color.</param>
        void SetColor(ArgbColor color);

        /// <summary>
        /// Sets the line weight.
        /// </summary>
        /// <param name="lineWeight">New line weight in hundredths of millimeter
        /// (see <see cref="DxfLineWeightValue"/>).</param>
        void SetLineWeight(short lineWeight);

        /// <summary>
        /// Sets the color and line weight.
        /// </summary>
        /// <param name="color">New color.</param>
        /// <param name="lineWeight">New line weight in hundredths of millimeter
        /// (see <see cref="DxfLineWeightValue"/>).</param>
        void Set(ArgbColor color, short lineWeight);

        #endregion

        #region Drawing

        /// <summary>
        /// Called to tell the drawer that we are about to draw the sub-entities of an entity.
        /// </summary>
        /// <param name="entity">Entity.</param>
        void BeginEntity(DxfEntity entity);

        /// <summary>
        /// Called to tell the drawer that we are done drawing the sub-entities of 'entity'.
        /// </summary>
        void EndEntity();

        /// <summary>
        /// Draws a dot.
        /// </summary>
        /// <param name="position">Position.</param>
        void DrawDot(Point2D position);

        /// <summary>
        /// Draws a line.
        /// </summary>
        /// <param name="p0">First point.</param>
        /// <param name="p1">Second point.</param>
        void DrawLine(Point2D p0, Point2D p1);

        /// <summary>
        /// Draws lines between a vertex list of points.
        /// </summary>
        /// <param name="points">Points.</param>
        /// <param name="closed">Whether to close the lines.</param>
        void DrawLines(IList<Point2D> points, bool closed);

        /// <summary>
        /// Fills a list of points.
        /// </summary>
        /// <param name="points">Points.</param>
        void FillLines(IList<Point2D> points);

        /// <summary>
        /// Fills a path of contours of which the winding numbers will
        /// be examined to find where the polyline surrounds.
        /// </summary>
        /// <param name="points">Path.</param>
        void FillPath(IList<IList<Point2D>> points);

        /// <summary>
        /// Draws a raster image (using its boundary).
        /// </summary>
        /// <param name="rasterImage">Raster image.</param>
        /// <param name="drawContext">Draw context.</param>
        /// <param name="clipPolygon">Clip polygon in WCS.</param>
        /// <param name="imageBoundary">Image boundary in 2D space of the image (image pixel coordinates).</param>
        /// <param name="transformedOrigin">Transformed origin (of the image in image pixel coordinates).</param>
        /// <param name="transformedXAxis">Transformed X-axis (model-relative).</param>
        /// <param name="transformedYAxis">Transformed Y-axis (model-relative).</param>
        void DrawImage(DxfRasterImage rasterImage, DrawContext.Wireframe drawContext, Polyline4D clipPolygon,
            Polyline4D imageBoundary, Vector4D transformedOrigin, Vector4D transformedXAxis, Vector4D transformedYAxis);

        #endregion
    }
}
