/*
 * Four combinable bit flags stored in a short, with None as zero.
 */
using System;

#nullable disable
namespace QUAVIRA.Cad.Model;

[Flags]
internal enum FontDecorationFlags : short
{
  None = 0,
  Flag1 = 1,
  Flag2 = 2,
  Flag3 = 4,
  Flag4 = 8,
}
