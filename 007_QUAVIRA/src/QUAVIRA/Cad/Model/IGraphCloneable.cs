/*
 * Single Clone method that copies through a CloneContext and returns the copy.
 */
#nullable disable
namespace QUAVIRA.Cad.Model;

public interface IGraphCloneable
{
  IGraphCloneable Clone(CloneContext cloneContext);
}
