namespace QUAVIRA.Cad.Model.Acis {
  /// <summary>
  /// A basic <see cref="IInterval" /> implementation.
  /// </summary>
  public class BasicInterval : IInterval  {
    /// <summary>
    /// Create a basic interval instance.
    /// </summary>
    /// <param name="start"></param>
    /// <param name="end"></param>
    public BasicInterval(double start, double end) {
      // Start and end are stored as given; start may exceed end and either may be infinite.
      this.start = start;
      this.end = end;
    }

    /// <summary>
    /// Create a basic interval instance.
    /// </summary>
    /// <param name="interval"></param>
    public BasicInterval(IInterval interval) {
      this.start = interval.Start;
      this.end = interval.End;
    }

    #region IInterval Members

    /// <summary>
    /// Start value of the interval.
    /// </summary>
    public double Start {
      get { return start; }
    }

    /// <summary>
    /// End value of the interval.
    /// </summary>
    public double End {
      get { return end; }
    }

    /// <summary>
    /// Check if this is an unbound interval (infinite).
    /// </summary>
    public bool IsUnbound {
      // True when either side is positive or negative infinity; NaN ends count as bound.
      get { return HasUnboundStart || HasUnboundEnd; }
    }

    /// <summary>
    /// Check if the start of the interval is unbound (infinite).
    /// </summary>
    public bool HasUnboundStart {
      get { return double.IsInfinity(start); }
    }

    /// <summary>
    /// Check if the end of the interval is unbound (infinite).
    /// </summary>
    public bool HasUnboundEnd {
      get { return double.IsInfinity(end); }
    }
    #endregion

    /// <summary>
    /// Get a string representation for this interval.
    /// </summary>
    /// <returns></returns>
    public override string ToString() {
      return "(" + start.ToString() + ", " + end.ToString() + ")";
    }

    private readonly double start;
    
    private readonly double end;
  }
}
