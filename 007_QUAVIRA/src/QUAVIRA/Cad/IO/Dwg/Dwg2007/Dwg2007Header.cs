using QUAVIRA.Cad.Base;
using System;

namespace QUAVIRA.Cad.IO.Dwg.Dwg2007
{
   /// <summary>
   /// Header record of DWG 2007 data.
   /// </summary>
   internal class Dwg2007Header: ObjectRecord
   {
      private ulong dataSize;
      private ulong dataOffset;
      private ulong sequence;
      private ulong capacity;
      private ulong position2;
      private ulong length;

      /// <summary>
      /// The data size.
      /// </summary>
      public ulong DataSize
      {
         get { return dataSize; }
         set { dataSize = value; }
      }

      /// <summary>
      /// The data offset.
      /// </summary>
      public ulong DataOffset
      {
         get { return dataOffset; }
         set { dataOffset = value; }
      }

      /// <summary>
      /// The flags.
      /// </summary>
      public int Flags
      {
         get { return flags; }
         set { flags = value; }
      }

      /// <summary>
      /// The sequence.
      /// </summary>
      public ulong Sequence
      {
         get { return sequence; }
         set { sequence = value; }
      }

      /// <summary>
      /// The capacity.
      /// </summary>
      public ulong Capacity
      {
         get { return capacity; }
         set { capacity = value; }
      }

      /// <summary>
      /// The second position.
      /// </summary>
      public ulong Position2
      {
         get { return position2; }
         set { position2 = value; }
      }

      /// <summary>
      /// The length.
      /// </summary>
      public ulong Length
      {
         get { return length; }
         set { length = value; }
      }

      /// <summary>
      /// Defaults to two. Although it is declared after the properties, the initializer runs before
      /// any constructor code, like every field initializer.
      /// </summary>
      private int flags = 2;

      /// <summary>
      /// Cloning constructor, that does a shallow copy.
      /// </summary>
      public override object Clone()
      {
         // Shallow: a new instance filled by CopyFrom, so all fields are copied as values.
         Dwg2007Header clone = new Dwg2007Header();
         clone.CopyFrom(this);
         return clone;
      }

      /// <summary>
      /// Copy information from another header into this one.
      /// </summary>
      /// <param name="that">Header with information to copy.</param>
      public void CopyFrom(Dwg2007Header that)
      {
         // The base part is copied first. Any field added to this class must also be copied here,
         // or clones will lose it.
         base.CopyFrom(that);
         dataSize = that.dataSize;
         dataOffset = that.dataOffset;
         flags = that.flags;
         sequence = that.sequence;
         capacity = that.capacity;
         position2 = that.position2;
         length = that.length;
      }
   }
}
