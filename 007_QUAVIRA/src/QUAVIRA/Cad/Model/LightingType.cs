/*
 * Byte choice between one distant light (zero) and two distant lights (one).
 */
#nullable disable
namespace QUAVIRA.Cad.Model;

public enum LightingType : byte
{
  OneDistantLight,
  TwoDistantLights,
}
