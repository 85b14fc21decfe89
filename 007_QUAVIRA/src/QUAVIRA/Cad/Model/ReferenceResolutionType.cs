/*
 * Three policies for a missing reference; IgnoreMissing, as zero, is the enum default.
 */
#nullable disable
namespace QUAVIRA.Cad.Model;

public enum ReferenceResolutionType
{
  IgnoreMissing,
  CloneMissing,
  FailOnMissing,
}
