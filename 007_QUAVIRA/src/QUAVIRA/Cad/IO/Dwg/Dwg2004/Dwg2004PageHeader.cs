namespace QUAVIRA.Cad.IO.Dwg.Dwg2004
{
   /// <summary>
   /// Page header of a DWG 2004 file.
   /// </summary>
   internal class Dwg2004PageHeader: Dwg2004RecordBase
   {
      private int sectionType;
      private int decompressedSize;
      private int compressedSize;
      /// <summary>
      /// Defaults to two. Unlike Dwg2004SectionInfo.CompressionType, this setter accepts any value.
      /// </summary>
      private int compressionType = 2;
      private uint checksum;

      /// <summary>
      /// Create a page header with the given section type.
      /// </summary>
      /// <param name="sectionType">The section type.</param>
      public Dwg2004PageHeader(int sectionType)
      {
         // There is no parameterless constructor, so every page header carries a section type from
         // creation.
         this.sectionType = sectionType;
      }
      /// <summary>
      /// The section type.
      /// </summary>
      public int SectionType
      {
         get { return sectionType; }
         set { sectionType = value; }
      }
      /// <summary>
      /// Size of the data when decompressed.
      /// </summary>
      public int DecompressedSize
      {
         get { return decompressedSize; }
         set { decompressedSize = value; }
      }
      /// <summary>
      /// Size of the compressed data.
      /// </summary>
      public int CompressedSize
      {
         get { return compressedSize; }
         set { compressedSize = value; }
      }
      /// <summary>
      /// Compression type, two by default.
      /// </summary>
      public int CompressionType
      {
         get { return compressionType; }
         set { compressionType = value; }
      }
      /// <summary>
      /// The checksum.
      /// </summary>
      public uint Checksum
      {
         get { return checksum; }
         set { checksum = value; }
      }
   }
}
