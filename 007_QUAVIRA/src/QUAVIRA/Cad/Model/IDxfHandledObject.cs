/*
 * Object exposing a numeric handle, a soft owner reference and a settable reference.
 */
#nullable disable
namespace QUAVIRA.Cad.Model;

public interface IDxfHandledObject
{
  ulong Handle { get; }

  IDxfHandledObject OwnerObjectSoftReference { get; }

  DxfObjectReference Reference { get; set; }
}
