using QUAVIRA.Cad.Base;
using QUAVIRA.Collections.Generic;

namespace QUAVIRA.Cad.Model.Tables
{
  /// <summary>
  /// Collection of anonymous blocks, keyed case insensitively by name.
  /// </summary>
  public class DxfAnonymousBlockCollection : ActiveNonUniqueKeyedCollection<string, DxfBlock>
  {
    /// <summary>
    /// Initializes a new empty instance.
    /// </summary>
    public DxfAnonymousBlockCollection()
      : base(new CaseInsensitiveStringComparer())
    {
    }

    /// <inheritdoc />
    protected override string GetKeyForItem(DxfBlock item)
      => item.Name;
  }
}
