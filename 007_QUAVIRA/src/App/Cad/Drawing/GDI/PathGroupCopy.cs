/*
 * Behaves exactly as PathGroup; only its runtime type differs.
 */
using QUAVIRA.Drawing;

namespace QUAVIRA.Cad.Drawing.GDI;

internal class PathGroupCopy(ArgbColor a, IGeometryElement[] b, bool c, short e) : PathGroup(a, b, c, e)
{
}
