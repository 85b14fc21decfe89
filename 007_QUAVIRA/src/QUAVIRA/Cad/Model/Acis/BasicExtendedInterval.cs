using System;

namespace QUAVIRA.Cad.Model.Acis {
  /// <summary>
  /// A basic IExtendedInterval implementation.
  /// </summary>
  public class BasicExtendedInterval : BasicInterval, IExtendedInterval {
    /// <summary>
    /// Create a periodicy from the given periodicy value.
    /// </summary>
    /// <param name="periodicy"></param>
    /// <returns></returns>
    protected static double GetCanonizedPeriodicy(double periodicy) {
      // A negative period is treated as its magnitude, so -2 and 2 give the same period.
      periodicy = System.Math.Abs(periodicy);
      // Zero period means not periodic; positive infinity is the marker that IsPeriodic tests
      // against.
      if (periodicy == 0)
        periodicy = double.PositiveInfinity;
      return periodicy;
    }

    /// <summary>
    /// Adjust the interval start and end for the passed in periodicy.
    /// </summary>
    /// <param name="start"></param>
    /// <param name="end"></param>
    /// <param name="periodicy"></param>
    /// <returns></returns>
    protected static IInterval GetCanonizedInterval(double start, double end, double periodicy) {
      periodicy = GetCanonizedPeriodicy(periodicy);
      if (periodicy != double.PositiveInfinity) {
        // With a finite period, an unbound side is replaced so the interval spans exactly one
        // period.
        if (double.IsInfinity(start)) {
          if (double.IsInfinity(end)) {
            // Both sides unbound give the default period range from 0 to the period.
            start = 0;
            end = periodicy;
          }
          else
            start = end - periodicy;
        }
        else if (double.IsInfinity(end))
          end = start + periodicy;
        else if (start > end) {
          // Shifts end forward by whole periods until it is not below start, e.g. start 5, end 1,
          // period 3: cycles = ceil(4/3) = 2, end becomes 7.
          double cycles = System.Math.Ceiling((start - end) / periodicy);
          end += cycles * periodicy;
        }
      }
      // A non-periodic interval is passed through unchanged, including unbound or reversed ends.
      return new BasicInterval(start, end);
    }

    /// <summary>
    /// Create a basic extended interval instance.
    /// </summary>
    /// <param name="start"></param>
    /// <param name="end"></param>
    public BasicExtendedInterval(double start, double end) : base(start, end) {
      // Positive infinity marks the interval as not periodic.
      this.periodicy = double.PositiveInfinity;
    }

    /// <summary>
    /// Create a basic extended interval instance.
    /// </summary>
    /// <param name="interval"></param>
    public BasicExtendedInterval(IInterval interval) : base(interval) {
      periodicy = double.PositiveInfinity;
    }

    /// <summary>
    /// Create a basic extended interval instance.
    /// </summary>
    /// <param name="start"></param>
    /// <param name="end"></param>
    /// <param name="periodicy"></param>
    public BasicExtendedInterval(double start, double end, double periodicy)
      : base(GetCanonizedInterval(start, end, periodicy)) {
      // Stored canonized so it matches the period used to adjust the base interval.
      this.periodicy = GetCanonizedPeriodicy(periodicy);
    }

    /// <summary>
    /// Create a basic extended interval instance.
    /// </summary>
    /// <param name="interval"></param>
    /// <param name="periodicy"></param>
    public BasicExtendedInterval(IInterval interval, double periodicy)
      : this(interval.Start, interval.End, periodicy) {
    }

    #region IExtendedinterval Members

    /// <summary>
    /// Returns whether the extent is periodic.
    /// </summary>
    public bool IsPeriodic {
      get { return periodicy != double.PositiveInfinity; }
    }

    /// <summary>
    /// Gets the length of one period of this interval.
    /// </summary>
    /// <value>The length of one period of this interval.</value>
    public double PeriodicLength {
      get { return periodicy; }
    }
    #endregion

    /// <summary>
    /// Get a string representation of this extended interval.
    /// </summary>
    /// <returns></returns>
    public override string ToString() {
      if (!IsPeriodic)
        return "(" + Start.ToString() + ", " + End.ToString() + ")";
      else
        return "(" + Start.ToString() + ", " + End.ToString() + ", " + periodicy.ToString() + ")";
    }

    /// <summary>
    /// Always positive; positive infinity means not periodic.
    /// </summary>
    private readonly double periodicy;
  }
}
