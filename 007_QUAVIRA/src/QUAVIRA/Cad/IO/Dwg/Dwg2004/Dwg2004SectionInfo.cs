using QUAVIRA.Cad.IO;
using System;

namespace QUAVIRA.Cad.IO.Dwg.Dwg2004
{
   /// <summary>
   /// Section description in a DWG 2004 file.
   /// </summary>
   internal class Dwg2004SectionInfo
   {
      /// <summary>
      /// Creates a new section description.
      /// </summary>
      public Dwg2004SectionInfo()
      { }
      
      /// <summary>
      /// Creates a section description.
      /// </summary>
      /// <param name="sectionName">The name of the section.</param>
      public Dwg2004SectionInfo(string sectionName)
      {
         // The other properties keep their defaults: 0x7400 (29696) bytes per page and compression
         // type two.
         this.sectionName = sectionName;
      }
      /// <summary>
      /// Null when the parameterless constructor is used.
      /// </summary>
      private string sectionName;
      private ulong size;
      private int pageCount;
      private int pageSize = 0x7400;
      private int compressionType = 2;
      private int encodingFlag;
      private int alignment;
      /// <summary>
      /// The section name.
      /// </summary>
      public string SectionName
      {
         get { return sectionName; }
         set { sectionName = value; }
      }
      /// <summary>
      /// Section size.
      /// </summary>
      public ulong Size
      {
         get { return size; }
         set { size = value; }
      }
      /// <summary>
      /// Page count.
      /// </summary>
      public int PageCount
      {
         get { return pageCount; }
         set { pageCount = value; }
      }
      /// <summary>
      /// Maximum page size.
      /// </summary>
      public int PageSize
      {
         get { return pageSize; }
         set { pageSize = value; }
      }
      /// <summary>
      /// Compression type, either one or two.
      /// </summary>
      public int CompressionType
      {
         get { return compressionType; }
         set
         {
            // Only one and two are accepted; anything else throws before the field changes. The
            // field initializer sets two directly, without this check.
            if (value != 1 && value != 2)
               throw new Exception("Unknown section map status.");
            compressionType = value;
         }
      }
      /// <summary>
      /// Encoding flag.
      /// </summary>
      public int EncodingFlag
      {
         get { return encodingFlag; }
         set { encodingFlag = value; }
      }
      /// <summary>
      /// Alignment.
      /// </summary>
      public int Alignment
      {
         get { return alignment; }
         set { alignment = value; }
      }
      /// <summary>
      /// Created once and exposed without a setter, so callers add and remove pages on this same
      /// list rather than replacing it.
      /// </summary>
      private System.Collections.Generic.List<Dwg2004PageEntry> pages = new System.Collections.Generic.List<Dwg2004PageEntry>();
      /// <summary>
      /// List of pages of the section.
      /// </summary>
      public System.Collections.Generic.List<Dwg2004PageEntry> Pages
      {
         get { return pages; }
      }
   }
}
