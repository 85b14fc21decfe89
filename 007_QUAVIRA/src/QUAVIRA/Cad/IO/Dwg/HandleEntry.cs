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
    private ulong handle;
    private long offset;
    private ObjectBuilder2 builder;

    /// <summary>
    /// Constructs a new instance of the class.
    /// </summary>
    /// <param name="handle">Handle of the object.</param>
    /// <param name="offset">Offset of the serialized DWG object.</param>
    public HandleEntry(ulong handle, long offset)
    {
      this.handle = handle;
      this.offset = offset;
    }

    /// <summary>
    /// Handle of the object.
    /// </summary>
    public ulong Handle
    {
      get { return handle; }
    }

    /// <summary>
    /// Offset of the serialized DWG object.
    /// </summary>
    public long Offset
    {
      get { return offset; }
    }

    public ObjectBuilder2 Builder
    {
      get { return builder; }
      set { builder = value; }
    }

    /// <summary>
    /// Get a string representation of the object.
    /// </summary>
    /// <returns>String representation.</returns>
    public override string ToString()
    {
      // The text between the handle and the offset comes from the lookup table.
      return handle + StringLookup.GetString(79075) + offset;
    }
  }
}
