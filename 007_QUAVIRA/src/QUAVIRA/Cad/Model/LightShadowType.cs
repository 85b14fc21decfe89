/*
 * Two shadow techniques in a byte: RayTracedShadows is zero and ShadowMaps is one.
 */
#nullable disable
namespace QUAVIRA.Cad.Model;

public enum LightShadowType : byte
{
  RayTracedShadows,
  ShadowMaps,
}
