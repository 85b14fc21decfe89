/*
 * Any object that exposes a readable and writable string Name.
 */
#nullable disable
namespace QUAVIRA.Cad.Model;

public interface INamedObject
{
  string Name { get; set; }
}
