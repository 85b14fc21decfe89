/*
 * Short choice of English units (zero) or Metric units (one).
 */
#nullable disable
namespace QUAVIRA.Cad.Model;

public enum MeasurementUnits : short
{
  English,
  Metric,
}
