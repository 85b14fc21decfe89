using System;
using QUAVIRA.Cad.Model.Acis.SatEntities;

namespace QUAVIRA.Cad.Model.Acis {
 /// <summary>
 /// An interval with at least one of the bounds possibly set to positive or
 /// negative infinity.
 /// </summary>
 public class BasicSatInterval : BasicInterval {
	#region Constructors
	/// <overloads>Constructs an interval.</overloads>
	/// <summary>Constructs an (possibly unbounded) interval.</summary>
	/// <param name="start">Start parametric coordinate of the intervalw
	/// which may be set to <see cref="double.NegativeInfinity"/> in order to
	/// denote that the interval has no lower bound.</param>
	/// <param name="end">End parametric coordinate of the intervalw
	/// which may be set to <see cref="double.PositiveInfinity"/> in order to
	/// denote that the interval has no upper bound.</param>
	public BasicSatInterval(double start, double end)
	 : base(start, end) {
	}

	/// <summary>
	/// Before AcisVersion1_6_Gate15 both bounds are plain doubles. From that version on, each bound
	/// is preceded by a flag, and an unset flag means that side is infinite and has no double.
	/// Arguments are evaluated left to right, so the start bound is read before the end bound,
	/// matching the stream order.
	/// </summary>
	internal BasicSatInterval(SatReaderBase input)
	 : this(input.Version < AcisFormat.AcisVersion1_6_Gate15?input.ReadDouble():(new ToggleOptions.ToggleOption02(input)).IsEnabled?input.ReadDouble():double.NegativeInfinity,
	  input.Version < AcisFormat.AcisVersion1_6_Gate15?input.ReadDouble():(new ToggleOptions.ToggleOption02(input)).IsEnabled?input.ReadDouble():double.PositiveInfinity) {
	}
	#endregion

	#region Methods

	/// <summary>
	/// This must mirror the reading constructor: the Off symbol marks an unbounded side and
	/// replaces its double.
	/// </summary>
	internal void WriteInterval(SatWriterBase output) {
	 if (output.Version<AcisFormat.AcisVersion1_6_Gate15) {
	  output.WriteDouble(Start);
	  output.WriteDouble(End);
	 }
	 else {
	  if (HasUnboundStart) {
	   output.WriteSymbol(ToggleOptions.ToggleOption02.OffInstance);
	  }
	  else {
	   output.WriteSymbol(ToggleOptions.ToggleOption02.OnInstance);
	   output.WriteDouble(Start);
	  }
	  if (HasUnboundEnd) {
	   output.WriteSymbol(ToggleOptions.ToggleOption02.OffInstance);
	  }
	  else {
	   output.WriteSymbol(ToggleOptions.ToggleOption02.OnInstance);
	   output.WriteDouble(End);
	  }
	 }
	}
	#endregion
 }
}
