using QUAVIRA.Cad.IO;

namespace QUAVIRA.Cad.IO.Dwg.Dwg2004
{
   /// <summary>
   /// Ancestor of DWG 2004 page records.
   /// </summary>
   internal abstract class Dwg2004RecordBase
   {
      /// <summary>
      /// Base for page entries and page headers. Plain storage without checks; Offset and Size are
      /// 64-bit, and all fields start at zero or false.
      /// </summary>
      private int number;
      private long offset;
      private long size;
      private bool isCompressed;
      /// <summary>
      /// The number.
      /// </summary>
      public int Number
      {
         get { return number; }
         set { number = value; }
      }
      /// <summary>
      /// The offset.
      /// </summary>
      public long Offset
      {
         get { return offset; }
         set { offset = value; }
      }
      /// <summary>
      /// The size.
      /// </summary>
      public long Size
      {
         get { return size; }
         set { size = value; }
      }
      /// <summary>
      /// Whether the data is compressed.
      /// </summary>
      public bool IsCompressed
      {
         get { return isCompressed; }
         set { isCompressed = value; }
      }
   }
}
