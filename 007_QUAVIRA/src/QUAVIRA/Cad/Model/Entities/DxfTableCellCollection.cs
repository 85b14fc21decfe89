using System.Collections;
using System.Collections.Generic;
using QUAVIRA;

namespace QUAVIRA.Cad.Model.Entities
{
  /// <summary>
  /// A collection of cells.
  /// </summary>
  public class DxfTableCellCollection : List<DxfTableCell> {
    /// <summary>
    /// Constructor.
    /// </summary>
    public DxfTableCellCollection() { }

    /// <summary>
    /// Constructs a collection that contains elements
    /// copied from the specified collection.
    /// </summary>
    /// <param name="collection">
    /// The collection whose elements are copied to the new collection.
    /// </param>
    public DxfTableCellCollection(IEnumerable<DxfTableCell> collection)
      : base(collection) {
    }
    /// <summary>
    /// Constructs a collection that has the specified initial capacity.
    /// </summary>
    /// <param name="capacity">
    /// The number of elements that the new collection can initially store.
    /// </param>
    public DxfTableCellCollection(int capacity)
      : base(capacity) {
    }
  }
}
