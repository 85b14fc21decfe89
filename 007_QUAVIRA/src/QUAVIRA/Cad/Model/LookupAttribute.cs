/*
 * Attribute holding a name and an index; the name-only constructor sets Index to -1. Both values
 * are read-only after construction.
 */
namespace QUAVIRA.Cad.Model
{
  internal class LookupAttribute : System.Attribute
  {
    private string name;
    private int index;

    public LookupAttribute(string name, int index)
    {
      this.name = name;
      this.index = index;
    }

    public LookupAttribute(string name)
    {
      this.name = name;
      this.index = -1;
    }

    public string Name
    {
      get { return name; }
    }

    public int Index
    {
      get { return index; }
    }
  }
}
