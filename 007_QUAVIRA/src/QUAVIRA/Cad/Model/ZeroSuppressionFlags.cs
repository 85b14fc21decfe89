/*
 * Combinable bits choosing which zeros to suppress; None, at zero, clears all four.
 */
using System;

#nullable disable
namespace QUAVIRA.Cad.Model;

[Flags]
public enum ZeroSuppressionFlags
{
  None = 0,
  SuppressZeroFeet = 1,
  SuppressZeroInches = 2,
  SuppressLeadingZeros = 4,
  SuppressTrailingZeros = 8,
}
