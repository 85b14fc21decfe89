/*
 * Read-only view of a System.Drawing Font with its family and style, plus twelve double metrics
 * that are named only by number; every member is a getter.
 */
using System.Drawing;

#nullable disable
namespace QUAVIRA.Cad.Model;

internal interface IFontDescriptor
{
  Font Font { get; }

  FontFamily Family { get; }

  FontStyle Style { get; }

  double Metric1 { get; }

  double Metric2 { get; }

  double Metric3 { get; }

  double Metric4 { get; }

  double Metric5 { get; }

  double Metric6 { get; }

  double Metric7 { get; }

  double Metric8 { get; }

  double Metric9 { get; }

  double Metric10 { get; }

  double Metric11 { get; }

  double Metric12 { get; }
}
