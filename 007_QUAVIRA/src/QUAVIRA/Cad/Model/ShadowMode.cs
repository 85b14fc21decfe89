/*
 * Byte stating whether an object casts shadows, receives them, does both or ignores them.
 */
#nullable disable
namespace QUAVIRA.Cad.Model;

public enum ShadowMode : byte
{
  CastsAndReceives,
  CastsOnly,
  ReceivesOnly,
  Ignores,
}
