/*
 * Three short-valued ways to lay out a fraction, numbered from zero.
 */
#nullable disable
namespace QUAVIRA.Cad.Model;

public enum FractionFormat : short
{
  HorizontalStacking,
  DiagonalStacking,
  NotStacked,
}
