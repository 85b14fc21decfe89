using System;
using System.Text;
using QUAVIRA.Cad.IO.Builders;

namespace QUAVIRA.Cad.IO.Dwg
{
  /// <summary>
  /// Encapsulates the entry in an object map section of a DWG file.
  /// </summary>
  internal class HandleEntry
  {
    private ulong file_offset;
    private long size;
    private ObjectBuilder2 p;

    /// <summary>
    /// Constructs a new instance of the class.
    /// </summary>
    /// <param name="file_offset">Handle of the object.</param>
    /// <param name="size">Offset of the serialized DWG object.</param>
    public HandleEntry(ulong file_offset, long size)
    {
      this.file_offset = file_offset;
      this.size = size;
    }

    /// <summary>
    /// Handle of the object.
    /// </summary>
    public ulong Handle
    {
      get { return file_offset; }
    }

    /// <summary>
    /// Offset of the serialized DWG object.
    /// </summary>
    public long Offset
    {
      get { return size; }
    }

    public ObjectBuilder2 Builder
    {
      get { return p; }
      set { p = value; }
    }

    /// <summary>
    /// Get a string representation of the object.
    /// </summary>
    /// <returns>String representation.</returns>
    public override string ToString()
    {
      // The text between the handle and the offset comes from the lookup table.
      return file_offset + StringLookup.GetString(79075) + size;
    }
  }
}
