/*
 * Short choice of line type scaling: Normal is zero and Viewport is one.
 */
#nullable disable
namespace QUAVIRA.Cad.Model;

public enum PaperSpaceLineTypeScaling : short
{
  Normal,
  Viewport,
}
