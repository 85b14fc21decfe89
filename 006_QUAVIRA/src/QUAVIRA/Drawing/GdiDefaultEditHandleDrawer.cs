using System;
using System.Drawing;

namespace QUAVIRA.Drawing;

/// <summary>
/// Performs drawing of edit handles through GDI.
/// </summary>
/// <remarks>
/// Edit handles are what is shown when editing shapes to identify
/// the editing points in the shape. This implementation uses
/// a square of a given size and pen to do the drawing.
/// </remarks>
public class GdiDefaultEditHandleDrawer : IDisposable
{
   private Graphics m_graphics;
   private Pen m_pen;
   private bool m_ownsPen;
   /// <summary>
   /// Default square size in pixels when the size-free constructor is used.
   /// </summary>
   private double m_editHandleSize = 6;

   /// <summary>
   /// Creates a GdiDefaultEditHandleDrawer for a given graphics context,
   /// pen, and indication whether this drawer becomes owner of the
   /// pen or not.
   /// </summary>
   public GdiDefaultEditHandleDrawer(Graphics graphics, Pen pen, bool ownsPen) {
      m_graphics = graphics;
      m_pen = pen;
      m_ownsPen = ownsPen;
   }

   /// <summary>
   /// Creates a GdiDefaultEditHandleDrawer for a given graphics context,
   /// pen, indication whether this drawer becomes owner of the
   /// pen or not, and the size of the square to draw.
   /// </summary>
   public GdiDefaultEditHandleDrawer(Graphics graphics, Pen pen, bool ownsPen, double editHandleSize) {
      m_graphics = graphics;
      m_pen = pen;
      m_editHandleSize = editHandleSize;
      m_ownsPen = ownsPen;
   }

   /// <summary>
   /// Draws an edit handle at a given point.
   /// </summary>
   public void Draw(Math.Point2D point) {
      // Rounding each corner once and deriving the far corner from the rounded size keeps every
      // handle the same pixel size. Example: size 6 at (10.4, 20.6) gives x1 7, y1 18, width and
      // height 6.
      int x1 = (int)System.Math.Round(point.X - 0.5 * m_editHandleSize);
      int y1 = (int)System.Math.Round(point.Y - 0.5 * m_editHandleSize);
      int x2 = x1 + (int)System.Math.Round(m_editHandleSize);
      int y2 = y1 + (int)System.Math.Round(m_editHandleSize);
      m_graphics.DrawRectangle(m_pen, x1, y1, x2 - x1, y2 - y1);
   }

   #region IDisposable implementation

   public void Dispose() {
      // A null pen marks the drawer as disposed, so a second Dispose does nothing.
      if ( m_pen != null ) {
         // A pen the caller still owns is only dropped, never disposed.
         if ( m_ownsPen ) {
            m_pen.Dispose();
         }
         m_pen = null;
         m_graphics = null;
      }
   }

   #endregion
}
