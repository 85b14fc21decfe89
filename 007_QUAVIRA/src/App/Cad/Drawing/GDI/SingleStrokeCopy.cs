/*
 * Behaves exactly as SingleStroke; only its runtime type differs.
 */
using QUAVIRA.Drawing;

namespace QUAVIRA.Cad.Drawing.GDI;

internal class SingleStrokeCopy(ArgbColor a, IGeometryElement b, bool c, short e) : SingleStroke(a, b, c, e)
{
}
