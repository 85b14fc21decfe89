/*
 * Adds to an interval whether it repeats, and the length of one period.
 */
using QUAVIRA.Cad.Model;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;
#nullable disable

namespace QUAVIRA.Cad.Model.Acis;

public interface IExtendedInterval : IInterval
{
  bool IsPeriodic { get; }

  double PeriodicLength { get; }
}
