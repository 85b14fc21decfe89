/*
 * Unsigned codes for subentity kinds, numbered in order from Null at zero.
 */
#nullable disable
namespace QUAVIRA.Cad.Model;

public enum SubentType : uint
{
  Null,
  Face,
  Edge,
  Vertex,
  MLineSubEntCache,
  Class,
  Axis,
  Silhouette,
}
