using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Collections;

namespace QUAVIRA.Cad.Model.Tables {
  /// <summary>
  /// Represents a collection of <see cref="DxfView"/>s, keyed by their case insensitive name.
  /// </summary>
  public class DxfViewCollection :
    ActiveKeyedDxfHandledObjectCollection<string, DxfView> {

    /// <summary>
    /// Constructs a view collection.
    /// </summary>
    public DxfViewCollection()
      : base( new CaseInsensitiveStringComparer() ) {
    }

    /// <summary>
    /// The key is the view name, compared case-insensitively by the comparer given in the
    /// constructor.
    /// </summary>
    protected override string GetKeyForItem( DxfView view ) {
      return view.Name;
    }
  }
}
