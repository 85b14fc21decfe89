/*
 * Six short number formats numbered from one, so zero has no name.
 */
using System;

#nullable disable
namespace QUAVIRA.Cad.Model;

public enum LinearUnitFormat : short
{
  Scientific = 1,
  Decimal = 2,
  Engineering = 3,
  Architectural = 4,
  Fractional = 5,
  WindowsDesktop = 6,
}
