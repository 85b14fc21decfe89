/*
 * Maps a short line weight to a line width through ILineWeightScaler: one scaler multiplies the
 * weight by a settable factor, and the other returns a settable fixed width whatever the weight.
 */
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Drawing
{
  internal static class LineWeightScalers
  {

    internal class ScaledLineWeightScaler : ILineWeightScaler
    {
      private double scaleFactor;


      /// <summary>
      /// Leaves the factor at 0.0, so every width is 0.0 until ScaleFactor is set.
      /// </summary>
      public ScaledLineWeightScaler()
      {
      }

      public ScaledLineWeightScaler(double scaleFactor) => this.scaleFactor = scaleFactor;


      public double ScaleFactor
      {
        get { return scaleFactor; }
        set { scaleFactor = value; }

      }

      /// <summary>
      /// Example: factor 0.01 and weight 25 give 0.25.
      /// </summary>
      public double LineWeightToLineWidth(short weight) => scaleFactor * weight;
    }

    internal class FixedLineWeightScaler : ILineWeightScaler
    {
      private double width;

      public FixedLineWeightScaler()
      {
      }

      public FixedLineWeightScaler(double width) => this.width = width;


      public double Width
      {
        get { return width; }
        set { width = value; }
      }

      public double LineWeightToLineWidth(short weight) => width;
    }
  }
}
