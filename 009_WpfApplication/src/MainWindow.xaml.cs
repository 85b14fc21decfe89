/*
 * Loads a DWG or DXF drawing, caches its wireframe drawables once, and replays them into a WPF
 * canvas. The canvas render transform fits the drawing bounds to the canvas. Dragging with the
 * left button pans and the mouse wheel zooms about the cursor; both only change the translation
 * and scaling fields and then call UpdateRenderTransform. Init must run before any handler,
 * because every redraw reads the cache, config and bounds it builds.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Math;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Cad.Drawing.Wpf;
using System.IO;

namespace WpfApplication
{
  /// <summary>
  /// Interaction logic for MainWindow.xaml
  /// </summary>
  public partial class MainWindow : Window
  {
    DxfModel model;
    WpfWireframeGraphics3DUsingDrawingVisual wpfGraphics;
    WireframeGraphics2Cache graphicsCache;
    GraphicsConfig graphicsConfig;
    Bounds3D bounds;
    /// <summary>
    /// Pan offset in normalized canvas units, where 1.0 on an axis is half the canvas width or
    /// height, with Y pointing up.
    /// </summary>
    Vector3D translation;
    Vector3D translationAtMouseClick;
    Point2D mouseDownLocation;
    bool mouseDown;
    /// <summary>
    /// Zoom factor applied about the canvas center, multiplied or divided by 1.1 for each wheel
    /// event.
    /// </summary>
    double scaling = 1;

    public MainWindow()
    {
      InitializeComponent();
      Init(App.FileName);
    }

    /// <summary>
    /// Creates the WPF control with the render of the model
    /// in the given filename.
    /// </summary>
    /// <param name="filename">Filename of drawing to render</param>
    public void Init(string filename)
    {
      if (!String.IsNullOrEmpty(filename))
      {
        // Read the drawing.
        string extension = System.IO.Path.GetExtension(filename);
        // The comparison ignores case, so ".DWG" uses the DWG reader; any other extension is read
        // as DXF.
        if (String.Compare(extension, ".dwg", true) == 0)
        {
          model = DwgReader.Read(filename);
        }
        else
        {
          model = DxfReader.Read(filename);
        }

        graphicsConfig = (GraphicsConfig)GraphicsConfig.WhiteBackgroundCorrectForBackColor.Clone(); 

        // Calculate drawing bounds. 
        BoundsCalculator boundsCalculator = new BoundsCalculator();
        // When model space is shown or no layout is active, bounds and drawables come from model
        // space; otherwise they come from the active layout.
        if(model.ActiveLayout == null || model.Header.ShowModelSpace) {
          boundsCalculator.GetBounds(model);
        }
        else {
          boundsCalculator.GetBounds(model, model.ActiveLayout);
        }
        bounds = boundsCalculator.Bounds;

        // Calculate a dots per inch value so that the drawing will appear in it entirety.
        Vector3D delta = bounds.Delta;
        Size controlSize = new Size(500, 500);
        // Assumes a 500 by 500 control before the real size is known. For bounds 1000 wide and 250
        // high, scaling is min(0.5, 2) = 0.5 and DotsPerInch becomes 200. This local hides the
        // zoom field, which stays 1.
        double scaling = Math.Min(controlSize.Width/delta.X, controlSize.Height/delta.Y);
        graphicsConfig.DotsPerInch = 100/scaling;

        // Cache the graphics so that screen redraws are fast.
        graphicsCache = new WireframeGraphics2Cache(false, false);
        graphicsCache.Config = graphicsConfig;
        if(model.ActiveLayout == null || model.Header.ShowModelSpace) {
          graphicsCache.CreateDrawables(model, Matrix4D.Identity);
        }
        else {
          graphicsCache.CreateDrawables(model, model.ActiveLayout);
        }

        // WPF graphics.
        wpfGraphics = new WpfWireframeGraphics3DUsingDrawingVisual();
        wpfGraphics.Config = graphicsConfig;
        canvas.Children.Add(wpfGraphics.Canvas);
        UpdateWpfGraphics();

        // Subscribed only after the drawables exist, because the handler redraws from the cache.
        canvas.SizeChanged += canvas_SizeChanged;
      }
    }

    /// <summary>
    /// Replay the cached graphics to the WPF graphics.
    /// </summary>
    private void UpdateWpfGraphics() {
      // Clearing first stops each replay from stacking new visuals on top of earlier ones.
      wpfGraphics.DrawingVisuals.Clear();
      IWireframeGraphicsFactory2 graphicsFactory = wpfGraphics.CreateGraphicsFactory();
      foreach (IWireframeDrawable2 drawable in graphicsCache.Drawables) {
        drawable.Draw(graphicsFactory);
      }
    }

    private void canvas_SizeChanged(object sender, SizeChangedEventArgs e) {
      UpdateRenderTransform();
    }

    private void Canvas_LeftButtonDown(object sender, MouseButtonEventArgs e) {
      mouseDown = true;
      translationAtMouseClick = translation;
      Point point = e.GetPosition(mainWindow);
      mouseDownLocation = new Point2D(point.X, point.Y);
      canvas.CaptureMouse();
    }

    private void Canvas_MouseMove(object sender, MouseEventArgs e) {
      if (mouseDown) {
        Point point = e.GetPosition(mainWindow);
        Point2D location = new Point2D(point.X, point.Y);
        Vector2D delta = location - mouseDownLocation;
        // Converts the pixel drag to normalized units. Dragging 250 px right on a 500 px wide
        // canvas adds 1.0 to X, which UpdateRenderTransform turns back into 1.0*500/2 = 250 px. Y
        // is negated because screen Y grows downward.
        translation = translationAtMouseClick + new Vector3D(delta.X*2/canvas.ActualWidth, -delta.Y*2/canvas.ActualHeight, 0);
        UpdateRenderTransform();
      }
    }

    private void Canvas_LeftButtonUp(object sender, MouseButtonEventArgs e) {
      mouseDown = false;
      canvas.ReleaseMouseCapture();
    }

    private void Canvas_MouseWheel(object sender, MouseWheelEventArgs e) {
      int sign = Math.Sign(e.Delta);
      double newScaling = scaling;
      if (sign > 0) {
        newScaling *= 1.1;
      }
      else if (sign < 0) {
        newScaling /= 1.1;
      }

      Point mousePoint = e.GetPosition(mainWindow);
      // Maps the cursor to -1..1 on both axes with Y up, the same space that translation uses.
      Point3D mousePosition = new Point3D(mousePoint.X/canvas.ActualWidth*2 - 1, -mousePoint.Y/canvas.ActualHeight*2 + 1, 0);

      Matrix4D transformation = Transformation4D.Translation(translation) * Transformation4D.Scaling(scaling);
      // Finds the drawing point under the cursor at the old zoom. Translation is then shifted by
      // how far that point moves at the new scale, so it stays under the cursor.
      Point3D queryPoint = transformation.GetInverse().Transform(mousePosition);

      Matrix4D newTransformation = Transformation4D.Translation(translation)*Transformation4D.Scaling(newScaling);
      Point3D point = newTransformation.Transform(queryPoint);
      translation += mousePosition - point;
      scaling = newScaling;

      UpdateRenderTransform();
    }

    /// <summary>
    /// Capture can be lost without a button-up, so the drag flag is also cleared here.
    /// </summary>
    private void Canvas_LostMouseCapture(object sender, MouseEventArgs e) {
      mouseDown = false;
    }

    private void UpdateRenderTransform() {
      double w = canvas.ActualWidth;
      double h = canvas.ActualHeight;

      if (model != null) {
        // Only in model space is DotsPerInch recomputed from the real canvas size and divided by
        // the zoom, after which the cache is replayed into the visuals.
        if(model.ActiveLayout == null || model.Header.ShowModelSpace) {
          Vector3D delta = bounds.Delta;
          double scaling = Math.Min(w / delta.X, h / delta.Y);
          graphicsConfig.DotsPerInch = 100 / scaling;
          graphicsConfig.DotsPerInch /= this.scaling;
          UpdateWpfGraphics();
        }
      }


      // Maps the bounds Corner1 to the canvas bottom-left and Corner2 to the top-right, which
      // flips Y and fits the bounds into the canvas.
      MatrixTransform t = DxfUtil.GetScaleWMMatrixTransform(
        (Point2D)bounds.Corner1,
        (Point2D)bounds.Corner2,
        (Point2D)bounds.Center,
        new Point2D(1, h),
        new Point2D(w, 1),
        new Point2D(0.5 * (w + 1), 0.5 * (h + 1)));

      // The stuff below is the same as t, but with scaling and translation handled independently.      
      TransformGroup tg = new TransformGroup();
      tg.Children.Add(t);
      // Moving the center to the origin, scaling, then moving back zooms about the canvas center;
      // the final translate applies the pan in pixels.
      tg.Children.Add(new TranslateTransform { X = -w / 2, Y = -h / 2 });
      tg.Children.Add(new System.Windows.Media.ScaleTransform { ScaleX = this.scaling, ScaleY = this.scaling });
      tg.Children.Add(new TranslateTransform { X = w / 2, Y = h / 2 });
      tg.Children.Add(new TranslateTransform { X = translation.X * w / 2, Y = -translation.Y * h / 2 });

      canvas.RenderTransform = tg;
    }
  }
}
