/*
 * A value that accepts a visitor, exposes itself as object and clones through a context.
 */
#nullable disable
namespace QUAVIRA.Cad.Model;

public interface IExtendedDataValue
{
  void Accept(IExtendedDataValueVisitor visitor);

  object ValueObject { get; }

  IExtendedDataValue Clone(CloneContext cloneContext);
}
