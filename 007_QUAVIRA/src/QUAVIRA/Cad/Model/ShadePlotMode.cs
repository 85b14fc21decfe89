/*
 * Four short shade plot modes, with AsDisplayed as zero.
 */
#nullable disable
namespace QUAVIRA.Cad.Model;

public enum ShadePlotMode : short
{
  AsDisplayed,
  Wireframe,
  Hidden,
  Rendered,
}
