using System;

#nullable disable
namespace QUAVIRA.Cad.Model;

/// <summary>
/// Values start at 64, not 0, so default(FillStyle) is not a named member.
/// </summary>
public enum FillStyle
{
  Solid = 64, // 0x00000040
  Checkerboard = 65, // 0x00000041
  Crosshatch = 66, // 0x00000042
  Diamonds = 67, // 0x00000043
  HorizontalBars = 68, // 0x00000044
  SlantLeft = 69, // 0x00000045
  SlantRight = 70, // 0x00000046
  SquareDots = 71, // 0x00000047
  VerticalBars = 72, // 0x00000048
  Object = 73, // 0x00000049
}
