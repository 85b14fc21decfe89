/*
 * Draws one or more 2D polygons in a window, scaled to fit the client area, with each vertex
 * numbered and the vertex nearest the mouse highlighted. The constructors grow a shared bounds
 * over every polygon and build a transform from polygon coordinates to pixels, and resizing
 * rebuilds it. Mouse moves pick the highlighted point in polygon coordinates and repaint, and
 * painting checks each vertex against that point to choose its pen.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.DebuggerVisualizers.Geometry
{
  /// <summary>
  /// Form to show a <see cref="Polygon2D"/>.
  /// </summary>
  public class Polygon2DForm : Form
  {
    public Polygon2DForm()
    {
      InitializeComponent();
    }

    public Polygon2DForm(Polygon2D polygon)
    {
      InitializeComponent();
      polygons = new Polygon2DCollection(new[] {polygon});
      bounds.Update(polygon);
      // The bounds must be filled before this call, because the transform maps the bounds corners
      // and center onto the window.
      CalculateTransform();

      Text = "Polygon2D: " + polygon.Count + " points";

      // These styles make the form draw everything itself in OnPaint, through an off-screen
      // buffer, which matters because every mouse move triggers a repaint.
      SetStyle(ControlStyles.DoubleBuffer, true);
      SetStyle(ControlStyles.UserPaint, true);
      SetStyle(ControlStyles.AllPaintingInWmPaint, true);
    }

    public Polygon2DForm(Polygon2DCollection polygons)
    {
      InitializeComponent();
      this.polygons = polygons;
      foreach (Polygon2D polygon in polygons)
      {
        bounds.Update(polygon);
      }
      CalculateTransform();

      Text = "Polygon2D: " + polygons.Count + " polygons";

      SetStyle(ControlStyles.DoubleBuffer, true);
      SetStyle(ControlStyles.UserPaint, true);
      SetStyle(ControlStyles.AllPaintingInWmPaint, true);
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
      base.OnMouseMove(e);
      highlightedPoint = null;
      Point2D point = new Point2D(e.X, e.Y);
      double closestDistance = double.MaxValue;
      foreach (Polygon2D polygon in polygons)
      {
        foreach (Point2D p in polygon)
        {
          Point2D tp = transform.TransformTo2D(p);
          Vector2D d = tp - point;
          // Only vertices within 3 pixels on both axes count, a square around the cursor, and the
          // nearest of those by true distance wins; an offset of (3,3), about 4.24 long,
          // qualifies, while (4,0), only 4 long, does not.
          if (System.Math.Abs(d.X) <= 3 && System.Math.Abs(d.Y) <= 3)
          {
            double length = d.GetLength();
            if (length < closestDistance)
            {
              closestDistance = length;
              highlightedPoint = p;
            }
          }
        }
      }
      // Repaints on every move, even when the highlighted point has not changed.
      Invalidate();
    }

    protected override void OnResize(EventArgs e)
    {
      base.OnResize(e);
      CalculateTransform();
    }

    /// <summary>
    /// Paint the visualizer.
    /// </summary>
    /// <param name="e">Paint event parameter.</param>
    protected override void OnPaint(PaintEventArgs e)
    {
      foreach (Polygon2D polygon in polygons)
      {
        if (polygon.Count > 0)
        {
          // Starting from the last vertex makes the first line run from it to vertex 0, which
          // closes the outline.
          Point2D previousPoint = polygon[polygon.Count - 1];
          Point2D transformedPreviousPoint = transform.TransformTo2D(previousPoint);
          int pointNumber = 0;
          foreach (Point2D point in polygon)
          {
            Point2D tPoint = transform.TransformTo2D(point);
            e.Graphics.DrawLine(Pens.Black, (float) transformedPreviousPoint.X, (float) transformedPreviousPoint.Y,
              (float) tPoint.X, (float) tPoint.Y);
            Pen pen = Pens.Blue;
            // The match is by value in polygon coordinates, so every vertex equal to the picked
            // point is drawn yellow.
            if (highlightedPoint != null && point == highlightedPoint.Value)
            {
              pen = Pens.Yellow;
            }
            // The 5 by 5 box starts 2 pixels up and left, so it is centered on the vertex.
            e.Graphics.DrawRectangle(pen, (float) tPoint.X - 2f, (float) tPoint.Y - 2,
              5, 5);
            e.Graphics.DrawString("" + pointNumber, SystemFonts.DialogFont,
              Brushes.Black, (float) tPoint.X + 4, (float) tPoint.Y - 4);
            previousPoint = point;
            transformedPreviousPoint = tPoint;
            ++pointNumber;
          }

          // This sits inside the polygon loop, so the text is drawn once for each non-empty
          // polygon, always at the same spot.
          if (highlightedPoint != null)
          {
            string text = highlightedPoint.Value.ToString();
            e.Graphics.DrawString(text, SystemFonts.DialogFont, Brushes.Black, 2f, 2f);
          }
        }
      }
    }

    /// <summary>
    /// Calculate the transform to fit the graph in the window.
    /// </summary>
    private void CalculateTransform()
    {
      double scale;
      const int leftMargin = 20;
      const int bottomMargin = 20;
      const int rightMargin = 25;
      const int topMargin = 25;
      // The first bounds corner maps to the lower-left of the area inside the margins and the
      // second to the upper-right, so the y axis is flipped. For the 784 by 535 client size, the
      // targets are (20,515), (759,25) and center (389.5,270). The scale output is not used.
      transform = Transformation4D.GetScaleTransform 
      (
        bounds.Corner1, bounds.Corner2, bounds.Center, 
        new Point3D(ClientRectangle.Left + leftMargin, ClientRectangle.Bottom - bottomMargin, 0), 
        new Point3D(ClientRectangle.Right - rightMargin, ClientRectangle.Top + topMargin, 0), 
        new Point3D(0.5*(ClientRectangle.Left + leftMargin + ClientRectangle.Right - rightMargin), 
          0.5*(ClientRectangle.Top + topMargin + ClientRectangle.Bottom - bottomMargin), 0), 
          out scale);
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      SuspendLayout();
      AutoScaleDimensions = new SizeF(6f, 13f);
      AutoScaleMode = AutoScaleMode.Font;
      ClientSize = new Size(784, 535);
      Name = "Polygon2DForm";
      Text = "Polygon2DForm";
      ResumeLayout(false);
    }

    private Polygon2DCollection polygons;
    private Matrix4D transform;
    /// <summary>
    /// Null when no vertex lies near the cursor.
    /// </summary>
    private Point2D? highlightedPoint = null;
    private IContainer components;

    /// <summary>
    /// The bounds of the graph.
    /// </summary>
    private Bounds2D bounds = new Bounds2D();
  }
}
