using System;
using System.Collections;
using System.Collections.Generic;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Entities
{
  /// <summary>
  /// Collection of <see cref="DxfTableCellContent"/>.
  /// </summary>
  public class DxfTableCellContentCollection : List<DxfTableCellContent> {
    /// <summary>
    /// Constructor.
    /// </summary>
    public DxfTableCellContentCollection() { }

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="capacity">Initial capacity.</param>
    public DxfTableCellContentCollection(int capacity) : base(capacity) { }

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="collection">Initial contents.</param>
    public DxfTableCellContentCollection(IEnumerable<DxfTableCellContent> collection) : base(collection) { }

    /// <summary>
    /// Convenience function to add a new content value.
    /// </summary>
    /// <param name="format">Value format.</param>
    /// <param name="value">Value.</param>
    public void Add(DxfValueFormat format, int value) {
      // Each overload wraps the value in a new content item with the given format and appends it,
      // so adding the same value twice gives two separate entries.
      Add(new DxfTableCellContent(format, value));
    }
    /// <summary>
    /// Convenience function to add a new content value.
    /// </summary>
    /// <param name="format">Value format.</param>
    /// <param name="value">Value.</param>
    public void Add(DxfValueFormat format, double value) {
      // Same as the int overload but for a double value; the format is stored with the content
      // unchanged.
      Add(new DxfTableCellContent(format, value));
    }
    /// <summary>
    /// Convenience function to add a new content value.
    /// </summary>
    /// <param name="format">Value format.</param>
    /// <param name="value">Value.</param>
    public void Add(DxfValueFormat format, Point2D value) {
      // Adds a 2D point value; the point is passed to the content constructor unchanged.
      Add(new DxfTableCellContent(format, value));
    }
    /// <summary>
    /// Convenience function to add a new content value.
    /// </summary>
    /// <param name="format">Value format.</param>
    /// <param name="value">Value.</param>
    public void Add(DxfValueFormat format, Point3D value) {
      // Adds a 3D point value; the point is passed to the content constructor unchanged.
      Add(new DxfTableCellContent(format, value));
    }
    /// <summary>
    /// Convenience function to add a new content value.
    /// </summary>
    /// <param name="format">Value format.</param>
    /// <param name="value">Value.</param>
    public void Add(DxfValueFormat format, string value) {
      // Adds a string value; a null string is passed straight to the content constructor, and this
      // method adds no check of its own.
      Add(new DxfTableCellContent(format, value));
    }
    /// <summary>
    /// Convenience function to add a new content value.
    /// </summary>
    /// <param name="format">Value format.</param>
    /// <param name="value">Value.</param>
    public void Add(DxfValueFormat format, DateTime value) {
      Add(new DxfTableCellContent(format, value));
    }
    /// <summary>
    /// Convenience function to add a new content value.
    /// </summary>
    /// <param name="format">Value format.</param>
    /// <param name="value">Value.</param>
    public void Add(DxfValueFormat format, DxfHandledObject value) {
      // Adds a reference to a handled object, such as a block or field, as the content value.
      Add(new DxfTableCellContent(format, value));
    }
  }
}
