/*
 * Four short codes pairing how faces are filled with how edges are colored.
 */
#nullable disable
namespace QUAVIRA.Cad.Model;

public enum ShadeEdge : short
{
  FacesShadedEdgesNotHighlighted,
  FacesShadedEdgesHighlightedInBlack,
  FacesNotFilledEdgesInEntityColor,
  FacesInEntityColorEdgesInBlack,
}
