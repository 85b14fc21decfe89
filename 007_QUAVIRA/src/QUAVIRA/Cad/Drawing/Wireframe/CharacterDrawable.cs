using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Drawing.Wireframe
{
  /// <summary>
  /// A drawable of a single text character.
  /// </summary>
  public class CharacterDrawable : PathDrawable
  {
    /// <summary>
    /// Draws exactly as the path drawable does; this override only forwards to the base.
    /// </summary>
    public override void Draw(DrawableDrawContext drawContext, IDrawer2D drawer, bool skipClipTest)
    {
      base.Draw(drawContext, drawer, skipClipTest);
    }
  }
}
