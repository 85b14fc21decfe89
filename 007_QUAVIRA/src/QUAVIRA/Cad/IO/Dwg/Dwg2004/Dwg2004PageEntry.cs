using QUAVIRA.Cad.IO;
using System;

namespace QUAVIRA.Cad.IO.Dwg.Dwg2004
{
   /// <summary>
   /// Page entry of a DWG 2004 file.
   /// </summary>
   internal class Dwg2004PageEntry: Dwg2004RecordBase, IComparable<Dwg2004PageEntry>
   {
      private int pageIndex;
      private int sectionIndex;
      /// <summary>
      /// Size2 and Offset2 are separate from the inherited Size and Offset; only Offset2 takes part
      /// in ordering.
      /// </summary>
      private int size2;
      private ulong offset2;
      private uint checksum;
      private uint crc;

      /// <summary>
      /// The page index.
      /// </summary>
      public int PageIndex
      {
         get { return pageIndex; }
         set { pageIndex = value; }
      }

      /// <summary>
      /// The section index.
      /// </summary>
      public int SectionIndex
      {
         get { return sectionIndex; }
         set { sectionIndex = value; }
      }

      /// <summary>
      /// The second size.
      /// </summary>
      public int Size2
      {
         get { return size2; }
         set { size2 = value; }
      }

      /// <summary>
      /// The second offset, used for sorting.
      /// </summary>
      public ulong Offset2
      {
         get { return offset2; }
         set { offset2 = value; }
      }

      /// <summary>
      /// The checksum.
      /// </summary>
      public uint Checksum
      {
         get { return checksum; }
         set { checksum = value; }
      }

      /// <summary>
      /// The CRC value.
      /// </summary>
      public uint Crc
      {
         get { return crc; }
         set { crc = value; }
      }

      /// <summary>
      /// Sort by <see cref="Offset2"/>.
      /// </summary>
      /// <param name="right">The entry to compare against.</param>
      /// <returns>-1 if less than right, 0 if equal to right and +1 if more than right.</returns>
      public int CompareTo(Dwg2004PageEntry right)
      {
         // Uses < and > rather than subtraction, because the difference of two ulongs wraps and
         // casting it to int would lose the sign. Entries with equal Offset2 compare as equal, so
         // List.Sort may leave them in any order. A null argument throws NullReferenceException.
         if (offset2 < right.offset2)
            return -1;
         if (offset2 > right.offset2)
            return 1;
         return 0;
      }
   }
}
