/*
 * Behaves exactly as StrokeGroup; only its runtime type differs.
 */
using QUAVIRA.Drawing;

namespace QUAVIRA.Cad.Drawing.GDI;

internal class StrokeGroupCopy(ArgbColor a, IGeometryElement[] b, bool c, short e) : StrokeGroup(a, b, c, e)
{
}
