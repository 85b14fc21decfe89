#nullable disable
namespace QUAVIRA.Cad.Model;

/// <summary>
/// Two axes, soft or hard and pointer or ownership. The order is fixed because stored values depend
/// on it.
/// </summary>
public enum ReferenceType : byte
{
  SoftPointerReference,
  HardPointerReference,
  SoftOwnershipReference,
  HardOwnershipReference,
}
