/*
 * Behaves exactly as ShapeItem; only its runtime type differs.
 */
using QUAVIRA.Drawing;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Drawing.GDI;

internal class ShapeItemCopy(ArgbColor a, IShape4D b, short c) : ShapeItem(a, b, c)
{
}
