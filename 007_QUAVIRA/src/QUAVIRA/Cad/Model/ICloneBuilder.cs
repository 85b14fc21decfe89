/*
 * Single method that takes a CloneContext and is named for resolving references.
 */
#nullable disable
namespace QUAVIRA.Cad.Model;

public interface ICloneBuilder
{
  void ResolveReferences(CloneContext context);
}
