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
  // Shorter names of the same four kinds, as the DWG writers name them.
  SoftPointer = SoftPointerReference,
  HardPointer = HardPointerReference,
  SoftOwnership = SoftOwnershipReference,
  HardOwnership = HardOwnershipReference,
  HardOwner = HardOwnershipReference,
  // The kind a reference has when none is stored: the first, a soft pointer.
  None = SoftPointerReference,
  Unknown = SoftPointerReference,
}
