using System.Drawing;
using System.Drawing.Drawing2D;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.Drawing.Wireframe;
using QUAVIRA.Cad.Drawing.Wireframe.Gdi;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.IO {
  /// <summary>
  /// Image exporter alternate that exports image by having both model space and
  /// paper space entities and respecting the viewport areas in paper space.
  /// </summary>
  public class ImageExporterV2 {
    /// <summary>
    /// The default value for whether clipping is enabled.
    /// </summary>
    public const bool EnableClippingDefault = false;

    /// <summary>
    /// Creates a bitmap for the provided drawable.
    /// </summary>
    /// <param name="model">The model to export from.</param>
    /// <param name="layout">The layout to use for drawing.</param>
    /// <param name="drawableInstance">The drawable instance to draw.</param>
    /// <param name="graphicsConfig">The graphics config to use for drawing.</param>
    /// <param name="transform">A pre-transform matrix for the exported bitmap.</param>
    /// <param name="width">The width of the resulting image.</param>
    /// <param name="height">The height of the resulting image.</param>
    /// <param name="enableClipping">
    /// True if clipping should be enabled, false if not.
    /// </param>
    public static Bitmap CreateBitmap(DxfModel model,
                                      DxfLayout layout,
                                      IDrawableInstance drawableInstance,
                                      GraphicsConfig graphicsConfig,
                                      Matrix4D transform,
                                      int width,
                                      int height,
                                      bool enableClipping = EnableClippingDefault) {
      // Passes DefaultSetupGraphics, so bitmaps from this overload are always anti-aliased with
      // high-quality pixel offset.
      return CreateBitmap(model, layout, drawableInstance, graphicsConfig,
                          DefaultSetupGraphics, transform, width, height,
                          enableClipping);
    }

    /// <summary>
    /// Creates a bitmap for the provided drawable.
    /// </summary>
    /// <param name="model">The model to export from.</param>
    /// <param name="layout">The layout to use for drawing.</param>
    /// <param name="drawableInstance">The drawable instance to draw.</param>
    /// <param name="graphicsConfig">The graphics config to use for drawing.</param>
    /// <param name="setupGraphics">An optional method to set up the graphics object.</param>
    /// <param name="transform">A pre-transform matrix for the exported bitmap.</param>
    /// <param name="width">The width of the resulting image.</param>
    /// <param name="height">The height of the resulting image.</param>
    /// <param name="enableClipping">
    /// True if clipping should be enabled, false if not.
    /// </param>
    public static Bitmap CreateBitmap(DxfModel model,
                                      DxfLayout layout,
                                      IDrawableInstance drawableInstance,
                                      GraphicsConfig graphicsConfig,
                                      System.Action<Graphics> setupGraphics,
                                      Matrix4D transform,
                                      int width,
                                      int height,
                                      bool enableClipping = EnableClippingDefault) {
      // The caller owns the returned bitmap and must dispose it; only the Graphics is disposed
      // here.
      Bitmap result = new Bitmap(width, height);
      using (Graphics g = Graphics.FromImage(result)) {
        // Clearing comes before setup and drawing so the whole image, including areas the drawable
        // never touches, takes the configured back color.
        g.Clear(graphicsConfig.BackColor);
        // A null setup delegate falls back to the default anti-aliasing setup rather than leaving
        // GDI+ defaults in place.
        if (setupGraphics != null) {
          setupGraphics(g);
        } else {
          DefaultSetupGraphics(g);
        }
        // The draw context maps the unit viewport to pixel space, so it must be built with the
        // same width and height as the bitmap or the drawing is scaled wrongly.
        DrawableDrawContext drawContext =
            CreateDrawContext(model, layout, graphicsConfig, transform,
                              width, height, enableClipping);
        IDrawer2D drawer = new GdiDrawer(drawContext, g);
        // Drawing must happen inside the using block, while the Graphics is still alive.
        drawableInstance.Draw(drawContext, drawer, false);
      }
      return result;
    }

    /// <summary>
    /// Creates a bitmap for the provided drawable.
    /// </summary>
    /// <param name="model">The model to export from.</param>
    /// <param name="layout">The layout to use for drawing.</param>
    /// <param name="drawableInstance">The drawable instance to draw.</param>
    /// <param name="graphicsConfig">The graphics config to use for drawing.</param>
    /// <param name="transform">A pre-transform matrix for the exported bitmap.</param>
    /// <param name="size">The size of the resulting image.</param>
    /// <param name="enableClipping">
    /// True if clipping should be enabled, false if not.
    /// </param>
    public static Bitmap CreateBitmap(DxfModel model,
                                      DxfLayout layout,
                                      IDrawableInstance drawableInstance,
                                      GraphicsConfig graphicsConfig,
                                      Matrix4D transform,
                                      Size size,
                                      bool enableClipping = EnableClippingDefault) {
      return CreateBitmap(model, layout, drawableInstance, graphicsConfig,
                          transform, size.Width, size.Height, enableClipping);
    }

    /// <summary>
    /// Creates a bitmap for the provided drawable. The size of the bitmap will be
    /// automatically adjusted to fit the projected bounds of the drawable, with maximum
    /// size in terms of width and height given by the provided maximum size. The export
    /// is taking any necessary aspect ratio correction into consideration when producing
    /// the final image size.
    /// </summary>
    /// <param name="model">The model to export from.</param>
    /// <param name="layout">The layout to use for drawing.</param>
    /// <param name="drawable">The drawable to get a projected bounds from to determine
    /// how to adjust image size.</param>
    /// <param name="drawableInstance">The drawable instance to draw.</param>
    /// <param name="graphicsConfig">The graphics config to use for drawing.</param>
    /// <param name="setupGraphics">An optional method to set up the graphics object.</param>
    /// <param name="transform">A pre-transform matrix for the exported bitmap.</param>
    /// <param name="maxSize">The maximum size the resulting image should have in width
    /// and height. The size constraints will also be used by the drawable bounds
    /// determination to compute a good fitting corresponding to the size constraint.
    /// </param>
    /// <param name="enableClipping">True if clipping should be enabled, false if not.
    /// </param>
    public static Bitmap CreateAutoSizedBitmap(DxfModel model,
                                               DxfLayout layout,
                                               IDrawable drawable,
                                               IDrawableInstance drawableInstance,
                                               GraphicsConfig graphicsConfig,
                                               System.Action<Graphics> setupGraphics,
                                               Matrix4D transform,
                                               Size maxSize,
                                               bool enableClipping = EnableClippingDefault) {
      // Bounds start uninitialized; if nothing updates them, the empty-bitmap branch below is
      // taken.
      var bounds = new Bounds3D();
      var drawContext = new DrawableDrawContext(model, layout, graphicsConfig);
      // Identity transforms with clipping off measure the bounds in the pre-transformed space
      // only, independent of any image size.
      drawContext.SetTransforms(Matrix4D.Identity, Matrix4D.Identity, false);
      drawContext.SetPreTransform(transform, false);

      // Model space, or a missing layout, is measured from the drawable's own extents, while a
      // paper space layout is measured from its plot area. Entities outside the plot area
      // therefore do not enlarge the image.
      if (layout == null || !layout.PaperSpace) {
        drawable.GetWorldBounds(drawContext, bounds, false);
      } else {
        // Only use the plot area bounds of the layout.
        bounds.Update(layout.GetPlotAreaBounds());
      }

      // Uninitialized bounds mean the drawable has no extents, for example an empty drawing.
      if (bounds.Initialized) {
        // Use margins of 2 pixels on each side.
        int width = maxSize.Width - 4;
        // The 4 removed pixels leave a 2-pixel margin on each side. A maxSize of 100 x 80 gives a
        // 96 x 76 fitting area. A maxSize below 4 makes these values negative.
        int height = maxSize.Height - 4;
        // This fits the bounds into the width x height area at offset (2, 2). The target corner
        // (0, height) against (width, 0) flips Y, so drawing Y up becomes image Y down.
        Matrix4D boundsTransform = Transformation4D.GetScaleTransform(
            bounds.Corner1,
            bounds.Corner2,
            new Point3D(bounds.Corner1.X, bounds.Corner2.Y, 0),
            new Point3D(0, height, 0),
            new Point3D(width, 0, 0),
            new Point3D(2, 2, 0), out _);
        // The bounds transform is applied after the caller's pre-transform, because the bounds
        // were measured in pre-transformed space.
        Matrix4D exportTransform = boundsTransform * transform;

        // The scale keeps the aspect ratio, so one axis usually comes out shorter than the fitting
        // area. For a 96 x 76 area and a delta of 200 x 100, the scale is 0.48 and d is 96 x -48.
        // Abs removes the sign from the Y flip.
        Vector3D d = boundsTransform.Transform(bounds.Delta);
        // The image is cropped to the fitted extent plus the 4-pixel margin and is never larger
        // than maxSize. In the example above this gives 100 x 52.
        int imageWidth = System.Math.Min(maxSize.Width,
                                         (int)System.Math.Ceiling(System.Math.Abs(d.X)) + 4);
        int imageHeight = System.Math.Min(maxSize.Height,
                                          (int)System.Math.Ceiling(System.Math.Abs(d.Y)) + 4);

        return CreateBitmap(model, layout, drawableInstance, graphicsConfig,
                            setupGraphics, exportTransform,
                            imageWidth, imageHeight, enableClipping);
      }
      // Without extents there is nothing to fit, so a blank image of the full maximum size is
      // returned.
      return ImageExporter.CreateEmptyBitmap(graphicsConfig.BackColor,
                                             maxSize.Width, maxSize.Height);
    }

    /// <summary>
    /// Creates a bitmap for the provided drawable. The size of the bitmap will be
    /// automatically adjusted to fit the projected bounds of the drawable, with maximum
    /// size in terms of width and height given by the provided maximum size. The export
    /// is taking any necessary aspect ratio correction into consideration when producing
    /// the final image size.
    /// </summary>
    /// <param name="model">The model to export from.</param>
    /// <param name="layout">The layout to use for drawing.</param>
    /// <param name="drawable">The drawable to get a projected bounds from to determine
    /// how to adjust image size.</param>
    /// <param name="drawableInstance">The drawable instance to draw.</param>
    /// <param name="graphicsConfig">The graphics config to use for drawing.</param>
    /// <param name="transform">A pre-transform matrix for the exported bitmap.</param>
    /// <param name="maxSize">The maximum size the resulting image should have in width
    /// and height. The size constraints will also be used by the drawable bounds
    /// determination to compute a good fitting corresponding to the size constraint.
    /// </param>
    /// <param name="enableClipping">True if clipping should be enabled, false if not.
    /// </param>
    public static Bitmap CreateAutoSizedBitmap(DxfModel model,
                                               DxfLayout layout,
                                               IDrawable drawable,
                                               IDrawableInstance drawableInstance,
                                               GraphicsConfig graphicsConfig,
                                               Matrix4D transform, Size maxSize,
                                               bool enableClipping = EnableClippingDefault) {
      return CreateAutoSizedBitmap(model, layout, drawable, drawableInstance,
                                   graphicsConfig, DefaultSetupGraphics,
                                   transform, maxSize, enableClipping);
    }

    /// <summary>
    /// Sets up some graphics object properties that are defaults for image export.
    /// </summary>
    /// <param name="graphics">The graphics object to setup.</param>
    public static void DefaultSetupGraphics(Graphics graphics) {
      // Anti-aliasing and high-quality pixel offset favor export quality over drawing speed.
      graphics.SmoothingMode = SmoothingMode.AntiAlias;
      graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
    }

    private static DrawableDrawContext CreateDrawContext(DxfModel model,
                                                         DxfLayout layout,
                                                         GraphicsConfig graphicsConfig,
                                                         Matrix4D transform,
                                                         int width,
                                                         int height,
                                                         bool enableClipping) {
      DrawableDrawContext drawContext =
          new DrawableDrawContext(model, layout, graphicsConfig);
      // This maps pixel space onto a unit square centered at (0.5 * width, 0.5 * height). For 200
      // x 100, the pixel (100, 50) maps to (0.5, 0.5).
      Matrix4D viewportTransform =
          Transformation4D.GetScaleTransform(new Point3D(0, 0, 0),
                                    new Point3D(width, height, 0),
                                    new Point3D(0.5 * width, 0.5 * height, 0),
                                    new Point3D(0, 0, 0),
                                    new Point3D(1, 1, 0),
                                    new Point3D(0.5, 0.5, 0), out _);
      Matrix4D viewportInvTransform = viewportTransform.GetInverse();
      // The combined transform applies the caller's transform first and the viewport mapping
      // second. The inverse lets the context map pixels back, for example when clipping.
      drawContext.SetTransforms(viewportTransform * transform, viewportInvTransform,
                                enableClipping);
      return drawContext;
    }
  }
}
