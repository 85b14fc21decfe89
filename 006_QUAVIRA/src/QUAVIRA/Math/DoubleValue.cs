using System.Globalization;

namespace QUAVIRA.Math
{
  /// <summary>
  /// Structure that wraps a <see cref="double"/> value.
  /// </summary>
  /// <remarks>
  /// It implements <see cref="IInterpolatable{DoubleValue}"/>, so handy
  /// when you need to generalize things to data values.
  /// </remarks>
  public struct DoubleValue : IInterpolatable<DoubleValue>
  {
    /// <summary>
    /// The <see cref="double"/> value wrapped.
    /// </summary>
    public double Value;

    /// <summary>
    /// Constructor with the value it is wrapping.
    /// </summary>
    /// <param name="value">The value we are wrapping.</param>
    public DoubleValue(double value)
    {
      // No range check is made here, so NaN and the infinities are wrapped unchanged.
      Value = value;
    }

    /// <summary>
    /// Returns a <see cref="DoubleValue"/> with a value that represents
    /// an interpolation between this one and another one.
    /// </summary>
    /// <param name="other">The other one we are interpolating towards.</param>
    /// <param name="parameter">The parameter of the interpolation.</param>
    /// <returns>
    /// <see cref="DoubleValue"/> with a value that represents
    /// an interpolation between this one and another one.
    /// </returns>
    public DoubleValue Interpolate(DoubleValue other, double parameter)
    {
      // Linear blend: parameter 0 gives this value and 1 gives other. Values outside that range
      // extrapolate, so with Value 2, other 6 and parameter 1.5 the result is 8.
      return new DoubleValue(Value + parameter * (other.Value - Value));
    }

    /// <summary>
    /// Converts a <see cref="DoubleValue"/> instance to a <see cref="double"/>.
    /// </summary>
    /// <param name="d">The <see cref="DoubleValue"/> instance.</param>
    /// <returns></returns>
    public static explicit operator double(DoubleValue d)
    {
      // Unwrapping returns the stored field as is, with no rounding or check.
      return d.Value;
    }

    /// <summary>
    /// Converts a <see cref="double"/> instance to a <see cref="DoubleValue"/>.
    /// </summary>
    /// <param name="d">The <see cref="double"/> instance.</param>
    /// <returns></returns>
    public static explicit operator DoubleValue(double d)
    {
      // The cast is explicit, so a double never becomes a DoubleValue without the caller asking
      // for it.
      return new DoubleValue(d);
    }

    /// <summary>
    /// Singleton representing value zero.
    /// </summary>
    public static DoubleValue Zero = new DoubleValue(0);


    /// <summary>
    /// Returns the string representation of the value.
    /// </summary>
    /// <returns>The string representation of the value.</returns>
    public override string ToString()
    {
      // The invariant culture keeps the decimal separator a dot on every machine, so 0.5 prints as
      // "0.5" and never as "0,5".
      return Value.ToString(CultureInfo.InvariantCulture);
    }
  }
}
