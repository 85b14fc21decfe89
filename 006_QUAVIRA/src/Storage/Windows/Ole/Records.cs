/*
 * Plain mutable data holders with no logic of their own. Each property only reads or writes its
 * backing field. The classes form an inheritance chain: RecordBase, then PolygonRecord, then
 * ExtendedRecord. Each level adds fields, so an ExtendedRecord carries every field of the other
 * two.
 */
using System;
using CryptoUtilities;

namespace Storage.Windows.Ole {
  internal class Records {
    /// <summary>
    /// Base of the chain, holding two unsigned values.
    /// </summary>
    internal class RecordBase {
      private uint first;
      public uint First { get { return first; } set { first = value; } }
      private uint second;
      public uint Second { get { return second; } set { second = value; } }
    }
    /// <summary>
    /// Adds an anchor pair, a count, flags, an index, a bounding rectangle and an offset to the two
    /// base values.
    /// </summary>
    internal class PolygonRecord : Records.RecordBase {
      private Pair<int> anchor;
      public Pair<int> Anchor { get { return anchor; } set { anchor = value; } }
      private uint count;
      public uint Count { get { return count; } set { count = value; } }
      private uint flags;
      public uint Flags { get { return flags; } set { flags = value; } }
      private uint index;
      public uint Index { get { return index; } set { index = value; } }
      private System.Drawing.Rectangle bounds;
      public System.Drawing.Rectangle Bounds { get { return bounds; } set { bounds = value; } }
      private uint offset;
      public uint Offset { get { return offset; } set { offset = value; } }
    }
    /// <summary>
    /// Adds a clip rectangle, a mode, and scale and opacity floats on top of every PolygonRecord
    /// field.
    /// </summary>
    internal class ExtendedRecord : Records.PolygonRecord {
      private System.Drawing.Rectangle clip;
      public System.Drawing.Rectangle Clip { get { return clip; } set { clip = value; } }
      private uint mode;
      public uint Mode { get { return mode; } set { mode = value; } }
      private float scale;
      public float Scale { get { return scale; } set { scale = value; } }
      private float opacity;
      public float Opacity { get { return opacity; } set { opacity = value; } }
    }
  }
}
