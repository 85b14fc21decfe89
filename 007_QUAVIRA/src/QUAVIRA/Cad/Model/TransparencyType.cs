/*
 * Byte telling whether transparency comes from the layer, the block or an explicit value.
 */
#nullable disable
namespace QUAVIRA.Cad.Model;

public enum TransparencyType : byte
{
  ByLayer,
  ByBlock,
  ByValue,
}
