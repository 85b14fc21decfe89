using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Model;
using QUAVIRA.Math;
using QUAVIRA.Cad.Model.Tables;

namespace QUAVIRA.Cad.Drawing.GDI
{
    using Math = System.Math;
    /// <summary>
    /// Utilities for drawing on <see cref="Graphics"/>.
    /// </summary>
    public static class GdiDrawUtil
    {
        /// <summary>
        /// Draw an edit handle using the specified <paramref name="editHandleSize"/> in
        /// pixels.
        /// </summary>
        /// <param name="graphics">The target <see cref="Graphics"/>.</param>
        /// <param name="pen">The <see cref="Pen"/> to draw with.</param>
        /// <param name="position">The position of the edit handle in world coordinates.
        /// </param>
        /// <param name="editHandleSize">The size in world coordinates such that the edit
        /// handle is this size in pixels.</param>
        public static void DrawEditHandle(Graphics graphics, Pen pen, PointF position, double editHandleSize)
        {
            DrawEditHandle(graphics, pen, (Point2D)position, editHandleSize);
        }

        /// <summary>
        /// Draw an edit handle using the specified <paramref name="editHandleSize"/> in
        /// pixels.
        /// </summary>
        /// <param name="graphics">The target <see cref="Graphics"/>.</param>
        /// <param name="pen">The <see cref="Pen"/> to draw with.</param>
        /// <param name="position">The position of the edit handle in world coordinates.
        /// </param>
        /// <param name="editHandleSize">The size in world coordinates such that the edit
        /// handle is this size in pixels.</param>
        public static void DrawEditHandle(Graphics graphics, Pen pen, Point2D position, double editHandleSize)
        {
            // Corners are rounded to whole units so the handle lines up with the integer grid. For
            // example, position (10.2, 5) and size 4 give left 8 and top 3.
            int left = (int)Math.Round(position.X - 0.5 * editHandleSize);
            int top = (int)Math.Round(position.Y - 0.5 * editHandleSize);
            // Width and height come from the rounded size, not from rounding the right and bottom
            // edges separately, so every handle has the same size wherever it sits. For example,
            // size 4 gives right 12 and bottom 7.
            int right = left + (int)Math.Round(editHandleSize);
            int bottom = top + (int)Math.Round(editHandleSize);
            // DrawRectangle covers width plus one pen-width column, so on screen the outline spans
            // size plus the pen width.
            graphics.DrawRectangle(pen, left, top, right - left, bottom - top);
        }
    }
}
