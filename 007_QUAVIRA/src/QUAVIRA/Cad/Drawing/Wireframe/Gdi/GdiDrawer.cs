/*
 * Draws CAD drawing primitives (dots, polylines, filled polygons and paths, bezier shapes and
 * raster images) into a System.Drawing Graphics. A caller brackets each entity with
 * BeginEntity/EndEntity. It then sets colour and line weight, which mutate the shared Pen and
 * Brush that every later draw call uses. SetColor and Set read the current entity's selection
 * flag, so an entity must be begun first. Polyline and fill calls reuse PointF arrays from a pool
 * keyed by point count. The image methods temporarily replace the Graphics transform and clip and
 * put them back afterwards.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.Drawing.GDI;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Drawing;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;
using FillMode = QUAVIRA.Math.Geometry.FillMode;
using Region = System.Drawing.Region;

namespace QUAVIRA.Cad.Drawing.Wireframe.Gdi
{
   /// <summary>
   /// A drawer implementation that draws into a System.Drawing graphics context.
   /// </summary>
   public class GdiDrawer : IDrawer2D, IDisposable
   {
      /// <summary>
      /// DrawDot treats any pen width up to this value as a single pixel: width 1.0 plots one
      /// pixel, width 2.0 fills a circle of diameter 2.
      /// </summary>
      private const float ThinPenWidthThreshold = 1.11f;

      private DrawableDrawContext _drawContext;
      private GraphicsConfig _config;
      private Graphics _graphics;
      /// <summary>
      /// Entity at the top of _entityStack, whose IsSelected flag decides whether SetColor and Set
      /// use the selection colour.
      /// </summary>
      private IEntityDrawableInstance _entityDrawableInstance;
      private Stack<IEntityDrawableInstance> _entityStack = new Stack<IEntityDrawableInstance>();
      /// <summary>
      /// Slot n holds a reusable array of exactly n points; counts of 2000 or more get a fresh
      /// array each call. Arrays are shared across calls, so their contents are only meaningful
      /// during the call that filled them.
      /// </summary>
      private PointF[][] PointsPool = new PointF[2000][];

      /// <summary>
      /// The pen used for drawing.
      /// </summary>
      public Pen Pen = new Pen(Color.Red)
      {
         MiterLimit = 2f,
         StartCap = LineCap.Round,
         EndCap = LineCap.Round
      };

      /// <summary>
      /// The brush used for filling.
      /// </summary>
      public SolidBrush Brush = new SolidBrush(Color.Red);

      /// <summary>
      /// Runs once before the first instance is created, so the pixel-drawing cache used by DrawDot
      /// is ready.
      /// </summary>
      static GdiDrawer()
      {
         GdiResourceCache.Initialize();
      }

      /// <summary>
      /// Creates an instance.
      /// </summary>
      /// <param name="drawContext">The draw context.</param>
      /// <param name="graphics">The graphics context to draw into.</param>
      public GdiDrawer(DrawableDrawContext drawContext, Graphics graphics)
      {
         _drawContext = drawContext;
         // The selection colour and MaxScalableImageSize are read from this config.
         _config = drawContext.Config;
         _graphics = graphics;
      }

      internal GdiDrawer(DrawableDrawContext drawContext, Graphics graphics,
         SmoothingMode? smoothingMode)
      {
         _drawContext = drawContext;
         _config = drawContext.Config;
         _graphics = graphics;
      }


      /// <summary>
      /// Gets or sets the Graphics context to draw into.
      /// </summary>
      public Graphics Graphics
      {
         get { return _graphics; }
         set { _graphics = value; }
      }


      /// <summary>
      /// Nested entities push on top, so the innermost begun entity becomes current.
      /// </summary>
      public void BeginEntity(IEntityDrawableInstance entityDrawableInstance)
      {
         _entityStack.Push(entityDrawableInstance);
         _entityDrawableInstance = entityDrawableInstance;
      }

      /// <summary>
      /// Pops the finished entity and makes the enclosing one current; when the stack becomes empty
      /// the popped entity stays current. Trace: Begin A, Begin B, End → A; End → A still. Calling
      /// this with an empty stack throws from Stack.Pop.
      /// </summary>
      public void EndEntity()
      {
         _entityDrawableInstance = _entityStack.Pop();
         if (_entityStack.Count > 0)
         {
            _entityDrawableInstance = _entityStack.Peek();
         }
      }

      /// <summary>
      /// Text bracketing changes no pen, brush or transform state in this drawer.
      /// </summary>
      public void BeginText()
      {
      }

      public void EndText()
      {
      }

      public void SetColor(ArgbColor color)
      {
         // A selected entity ignores the requested colour and uses the config's selection colour;
         // the brush is kept equal so fills match strokes.
         Pen.Color = (Color)(_entityDrawableInstance.IsSelected ? _config.SelectionColor : color);
         Brush.Color = Pen.Color;
      }

      public void SetLineWeight(short lineWeight)
      {
         // Weight 0 means the context's fixed pen width; any other weight is converted to a width
         // by the context's scaler.
         Pen.Width = lineWeight == 0 ? _drawContext.FixedPenWidth : (float)_drawContext.LineWeightScaler.LineWeightToLineWidth(lineWeight);
      }

      /// <summary>
      /// Same effect as SetColor followed by SetLineWeight.
      /// </summary>
      public void Set(ArgbColor color, short lineWeight)
      {
         Pen.Color = (Color)(_entityDrawableInstance.IsSelected ? _config.SelectionColor : color);
         Pen.Width = lineWeight == 0 ? _drawContext.FixedPenWidth : (float)_drawContext.LineWeightScaler.LineWeightToLineWidth(lineWeight);
         Brush.Color = Pen.Color;
      }

      public void DrawDotWithoutLineWeight(Point2D position)
      {
         // Coordinates are truncated toward zero by the int casts below, e.g. 3.7 becomes 3.
         PointF p = (PointF)position;
         GdiResourceCache.DrawPixel(_graphics, Pen.Color, (int)p.X, (int)p.Y);
      }

      public void DrawDot(Point2D position)
      {
         PointF p = (PointF)position;
         float penWidth = Pen.Width;
         if (penWidth <= ThinPenWidthThreshold)
         {
            GdiResourceCache.DrawPixel(_graphics, Pen.Color, (int)p.X, (int)p.Y);
         }
         else
         {
            // Centres a circle of diameter penWidth on the point: width 4 at (10,10) fills the
            // rectangle (8,8,4,4).
            float halfWidth = 0.5f * penWidth;
            Graphics.FillEllipse(Brush, p.X - halfWidth, p.Y - halfWidth,
               penWidth, penWidth);
         }
      }

      public void DrawLine(Point2D p0, Point2D p1)
      {
         Graphics.DrawLine(Pen, (PointF)p0, (PointF)p1);
      }

      public void DrawLines(IList<Point2D> points, bool closed)
      {
         int count = points.Count;
         PointF[] xyPoints;
         // Look up or create the pooled array whose length equals the point count, so no copy is
         // longer than the input.
         if (count < PointsPool.Length)
         {
            if (PointsPool[count] == null)
            {
               xyPoints = new PointF[count];
               PointsPool[count] = xyPoints;
            }
            else
            {
               xyPoints = PointsPool[count];
            }
         }
         else
         {
            xyPoints = new PointF[count];
         }

         for (int i = 0; i < count; i++)
         {
            xyPoints[i] = (PointF)points[i];
         }

         // Closed outlines also join the last point back to the first.
         if (closed)
         {
            Graphics.DrawPolygon(Pen, xyPoints);
         }
         else
         {
            Graphics.DrawLines(Pen, xyPoints);
         }
      }

      public void FillLines(IList<Point2D> points)
      {
         // Empty input draws nothing.
         if (points.Count == 0)
         {
            return;
         }
         int count = points.Count;
         PointF[] xyPoints;
         if (count < PointsPool.Length)
         {
            if (PointsPool[count] == null)
            {
               xyPoints = new PointF[count];
               PointsPool[count] = xyPoints;
            }
            else
            {
               xyPoints = PointsPool[count];
            }
         }
         else
         {
            xyPoints = new PointF[count];
         }

         for (int i = 0; i < count; i++)
         {
            xyPoints[i] = (PointF)points[i];
         }

         // This overload fills with GDI+'s default alternate fill mode.
         Graphics.FillPolygon(Brush, xyPoints);
      }

      public void FillPath(IList<IList<Point2D>> path, FillMode fillMode)
      {
         // All contours go into one path, so the mapped fill mode decides whether overlapping
         // contours form holes.
         using (GraphicsPath graphicsPath = new GraphicsPath(Drawing2DUtil.GetSysDrawFillMode(fillMode)))
         {
            int contourCount = path.Count;
            for (int contourIndex = 0; contourIndex < contourCount; contourIndex++)
            {
               IList<Point2D> pointList = path[contourIndex];
               int count = pointList.Count;
               PointF[] xyPoints;
               if (count < PointsPool.Length)
               {
                  if (PointsPool[count] == null)
                  {
                     xyPoints = new PointF[count];
                     PointsPool[count] = xyPoints;
                  }
                  else
                  {
                     xyPoints = PointsPool[count];
                  }
               }
               else
               {
                  xyPoints = new PointF[count];
               }

               for (int i = 0; i < count; i++)
               {
                  xyPoints[i] = (PointF)pointList[i];
               }

               // Contours of three or more points become polygons and two-point contours become a
               // line segment; contours with fewer points are skipped.
               if (xyPoints.Length > 2)
               {
                  graphicsPath.AddPolygon(xyPoints);
               }
               else if (xyPoints.Length == 2)
               {
                  graphicsPath.AddLine(xyPoints[0], xyPoints[1]);
               }
            }

            Graphics.FillPath(Brush, graphicsPath);
         }
      }

      public void DrawFlatBezierPath(IShape4D shape, Matrix4D transform)
      {
         // The shape supplies its own path already transformed; filled shapes use the brush,
         // others are stroked with the pen.
         using (GraphicsPath graphicsPath = shape.ToGraphicsPath(transform))
         {
            if (shape.IsFilled)
            {
               Graphics.FillPath(Brush, graphicsPath);
            }
            else
            {
               Graphics.DrawPath(Pen, graphicsPath);
            }
         }
      }

      public void DrawImage(DxfRasterImage image, IList<Polygon2D> clipRegion,
         Matrix4D transform)
      {
         // Nothing is drawn unless the image definition, its bitmap and that bitmap's image all
         // exist.
         if (image.ImageDef != null)
         {
            if (image.ImageDef.Bitmap != null)
            {
               if (image.ImageDef.Bitmap.Image != null)
               {
                  // Saved so the affine image transform below can be undone after drawing.
                  Matrix originalTransform = _graphics.Transform;
                  GraphicsPath graphicsPath = null;
                  Region oldClipRegion = null;
                  Region newClipRegion = null;
                  // A clip is only set up for a non-empty polygon list.
                  if (clipRegion != null && clipRegion.Count > 0)
                  {
                     CreateClipRegion(clipRegion, transform, out graphicsPath,
                        out newClipRegion);
                     oldClipRegion = _graphics.Clip;
                     _graphics.Clip = newClipRegion;
                  }
                  // Reduce the 4D transform to a 2D affine matrix: the mapped origin gives the
                  // translation, and the mapped unit axes give the column vectors; Z is dropped.
                  // Example: scale 2 plus offset (5,7) gives matrix (2,0,0,2,5,7).
                  var ORIGIN = Point3D.Zero;
                  Point3D o = transform.Transform(ORIGIN);
                  Point3D px = transform.Transform(ORIGIN + Vector3D.XAxis);
                  Point3D py = transform.Transform(ORIGIN + Vector3D.YAxis);

                  Vector3D vx = px - o;
                  Vector3D vy = py - o;

                  var m = new Matrix(
                     (float)vx.X, (float)vx.Y,
                     (float)vy.X, (float)vy.Y,
                     (float)o.X, (float)o.Y);
                  _graphics.Transform = m;

                  // A negative height flips the image vertically. For a 100×50 bitmap, dest spans
                  // x −0.5..99.5 and y 50 down to −0.5, and source spans x −0.5..99.5 and y
                  // −1..49.5.
                  var destRect = new RectangleF(-0.5f, image.ImageDef.Bitmap.Height,
                     image.ImageDef.Bitmap.Width, -image.ImageDef.Bitmap.Height - 0.5f);
                  RectangleF srcRect = new RectangleF(-0.5f, -1,
                     image.ImageDef.Bitmap.Width, image.ImageDef.Bitmap.Height + 0.5f);
                  _graphics.DrawImage(image.ImageDef.Bitmap.Image, destRect, srcRect,
                     GraphicsUnit.Pixel);

                  // Restore the caller's transform before releasing the temporary matrix; the clip
                  // is restored only if one was installed.
                  _graphics.Transform = originalTransform;
                  m.Dispose();
                  if (newClipRegion != null)
                  {
                     _graphics.Clip = oldClipRegion;
                     newClipRegion.Dispose();
                     graphicsPath.Dispose();
                  }
               }
            }
         }
      }


      /// <summary>
      /// Each polygon is mapped through the matrix into a separate figure of one path, and the
      /// region is built from that path. The caller owns both outputs and disposes them after
      /// restoring the previous clip.
      /// </summary>
      private static void CreateClipRegion(IList<Polygon2D> clipRegion, Matrix4D matrix,
         out GraphicsPath graphicsPath, out Region region)
      {
         graphicsPath = new GraphicsPath();
         foreach (Polygon2D polygon in clipRegion)
         {
            PointF[] points = new PointF[polygon.Count];
            for (int i = 0; i < polygon.Count; i++)
            {
               points[i] = matrix.TransformToPointF(polygon[i]);
            }

            graphicsPath.AddPolygon(points);
         }

         region = new Region(graphicsPath);
      }

      public void DrawScalableImage(IBitmapProvider bitmapProvider,
         Size2D size, IList<Polygon2D> clipRegion, Matrix4D transform)
      {
         // A null provider draws nothing.
         if (bitmapProvider != null)
         {
            Point3D p0 = transform.Transform(Point3D.Zero);
            Point3D pX = transform.Transform(Point3D.Zero + Vector3D.XAxis);
            Point3D pY = transform.Transform(Point3D.Zero + Vector3D.YAxis);

            Vector3D vx = pX - p0;
            Vector3D vy = pY - p0;

            // Drawing is skipped unless the axes have some nonzero X and some nonzero Y component.
            if (vx.X != 0 || vy.X != 0)
            {
               if (vx.Y != 0 || vy.Y != 0)
               {
                  Matrix originalTransform = _graphics.Transform;
                  GraphicsPath graphicsPath = null;
                  Region oldClipRegion = null;
                  Region newClipRegion = null;
                  if (clipRegion != null)
                  {
                     CreateClipRegion(clipRegion, transform, out graphicsPath,
                        out newClipRegion);
                     oldClipRegion = _graphics.Clip;
                     _graphics.Clip = newClipRegion;
                  }

                  // The rotation and skew terms are laid out the same way here as in DrawImage.
                  // Anyone changing either method should check both against a rotated image.
                  using (Matrix m = new Matrix((float)vx.X, (float)vx.Y, (float)vy.X,
                         (float)vy.Y, (float)p0.X, (float)p0.Y))
                  {
                     _graphics.Transform = m;
                     // The longer mapped axis gives device pixels per unit and sets the resolution
                     // of the generated bitmap.
                     double lengthFactor = System.Math.Max(vx.GetLength(), vy.GetLength());
                     if (lengthFactor > 0)
                     {
                        // Spans the image's own unit size with a negative height, flipping it
                        // vertically so y runs from size.Y down to 0.
                        var destRect = new RectangleF(0, (float)size.Y,
                           (float)size.X, -(float)size.Y);
                        int width = (int)System.Math.Round(size.X * lengthFactor);
                        int height = (int)System.Math.Round(size.Y * lengthFactor);
                        // Cap the longer side at MaxScalableImageSize and keep the aspect ratio.
                        // Example: size 10×5 and factor 300 give 3000×1500; with a cap of 2048
                        // this becomes 2048×1024.
                        if (width >= height)
                        {
                           if (width > _config.MaxScalableImageSize)
                           {
                              height = (int)System.Math.Round(height *
                                 (double)_config.MaxScalableImageSize / width);
                              width = _config.MaxScalableImageSize;
                           }
                        }
                        else if (height > _config.MaxScalableImageSize)
                        {
                           width = (int)System.Math.Round(width *
                              (double)_config.MaxScalableImageSize / height);
                           height = _config.MaxScalableImageSize;
                        }

                        // Covers the whole generated bitmap, offset by half a pixel.
                        RectangleF srcRect = new RectangleF(-0.5f, -0.5f, width, height);
                        using (Bitmap bitmap = bitmapProvider.CreateBitmap(
                                  new Size(width, height)))
                        {
                           // A provider may return no bitmap, in which case nothing is drawn.
                           if (bitmap != null)
                           {
                              _graphics.DrawImage(bitmap, destRect, srcRect,
                                 GraphicsUnit.Pixel);
                           }
                        }

                        _graphics.Transform = originalTransform;
                     }
                  }

                  if (newClipRegion != null)
                  {
                     _graphics.Clip = oldClipRegion;
                     newClipRegion.Dispose();
                     graphicsPath.Dispose();
                  }
               }
            }
         }
      }

      /// <summary>
      /// Disposes the pen and the brush.
      /// </summary>
      public void Dispose()
      {
         // Releases only the pen and brush; the Graphics belongs to the caller. Nulling them makes
         // a repeated Dispose a no-op.
         if (Pen != null)
         {
            Pen.Dispose();
            Pen = null;
         }

         if (Brush != null)
         {
            Brush.Dispose();
            Brush = null;
         }
      }
   }
}
