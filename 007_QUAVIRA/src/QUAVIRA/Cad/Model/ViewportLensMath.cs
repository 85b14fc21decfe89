/*
 * Computes lens scale factors from a fixed diagonal constant. Viewports and view descriptions use
 * different formulas.
 */
using System;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model
{
  internal static class ViewportLensMath
  {
    public const double FilmDiagonalMm = 42;

    public static double ComputeLensScale(Size2D viewportSize, double lensLength, double viewHeight)
    {
      // The viewport height is taken as a share of the viewport diagonal. A 4 by 3 size gives 3/5
      // = 0.6, so the divisor is 42 × 0.6 = 25.2, and lens 50 with height 10 yields about 19.84.
      double scaledWidth = viewportSize.Y / System.Math.Sqrt(viewportSize.X*viewportSize.X + viewportSize.Y*viewportSize.Y);
      double pixelsPerViewport = FilmDiagonalMm * scaledWidth;
      return lensLength * viewHeight / pixelsPerViewport;
    }

    public static double ComputeViewportLensScale(DxfViewport viewport)
    {
      return ComputeLensScale(viewport.Size, viewport.LensLength, viewport.ViewHeight);
    }

    public static double ComputeViewDescriptionLensScale(IViewDescription viewDescription)
    {
      double zoomFactorRatio = System.Math.Sqrt(viewDescription.ViewportWidth*viewDescription.ViewportWidth +
                                         viewDescription.ViewportHeight*viewDescription.ViewportHeight) / FilmDiagonalMm;
      return viewDescription.FocalLength * zoomFactorRatio;
    }
  }
}
