using QUAVIRA.Collections.Generic;

namespace QUAVIRA.Cad.Model.Entities
{
  /// <summary>
  /// List of <see cref="TableCellProperties"/>.
  /// </summary>
  internal class TableCellPropertiesList : ActiveList<TableCellProperties> {
    /// <summary>
    /// Constructor.
    /// </summary>
    public TableCellPropertiesList() { }
  }
}
