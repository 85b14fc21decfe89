using QUAVIRA.Cad.IO;
using System;

namespace QUAVIRA.Cad.IO.Dwg.Dwg2004
{
   /// <summary>
   /// Header for a DWG 2004 file.
   /// </summary>
   internal class Dwg2004FileHeader
   {
      /// <summary>
      /// Plain storage. Setters take any value without checks, so keeping the map addresses, sizes
      /// and counts consistent with each other is up to the code that fills them.
      /// </summary>
      private int pageCount;
      private int sectionCount;
      private int maxPageNumber;
      /// <summary>
      /// Version starts at one; every other field starts at zero until it is set.
      /// </summary>
      private int version = 1;
      private int flags;
      private ulong pageMapAddress;
      private ulong sectionMapAddress;
      private uint pageMapSize;
      private uint sectionMapSize;
      private uint headerSize;
      private ulong claimsAddress;
      private uint claimsSize;
      /// <summary>
      /// The CRC and the checksum are stored separately; setting one does not update the other.
      /// </summary>
      private uint crcValue;
      private uint checksum;

      /// <summary>
      /// Page count.
      /// </summary>
      public int PageCount
      {
         get { return pageCount; }
         set { pageCount = value; }
      }
      /// <summary>
      /// Section count.
      /// </summary>
      public int SectionCount
      {
         get { return sectionCount; }
         set { sectionCount = value; }
      }
      /// <summary>
      /// Maximum page number.
      /// </summary>
      public int MaxPageNumber
      {
         get { return maxPageNumber; }
         set { maxPageNumber = value; }
      }
      /// <summary>
      /// Version, one by default.
      /// </summary>
      public int Version
      {
         get { return version; }
         set { version = value; }
      }
      /// <summary>
      /// Flags.
      /// </summary>
      public int Flags
      {
         get { return flags; }
         set { flags = value; }
      }
      /// <summary>
      /// Page map address.
      /// </summary>
      public ulong PageMapAddress
      {
         get { return pageMapAddress; }
         set { pageMapAddress = value; }
      }
      /// <summary>
      /// Section map address.
      /// </summary>
      public ulong SectionMapAddress
      {
         get { return sectionMapAddress; }
         set { sectionMapAddress = value; }
      }
      /// <summary>
      /// Page map size.
      /// </summary>
      public uint PageMapSize
      {
         get { return pageMapSize; }
         set { pageMapSize = value; }
      }
      /// <summary>
      /// Section map size.
      /// </summary>
      public uint SectionMapSize
      {
         get { return sectionMapSize; }
         set { sectionMapSize = value; }
      }
      /// <summary>
      /// Header size.
      /// </summary>
      public uint HeaderSize
      {
         get { return headerSize; }
         set { headerSize = value; }
      }
      /// <summary>
      /// Claims address.
      /// </summary>
      public ulong ClaimsAddress
      {
         get { return claimsAddress; }
         set { claimsAddress = value; }
      }
      /// <summary>
      /// Claims size.
      /// </summary>
      public uint ClaimsSize
      {
         get { return claimsSize; }
         set { claimsSize = value; }
      }
      /// <summary>
      /// CRC value.
      /// </summary>
      public uint CrcValue
      {
         get { return crcValue; }
         set { crcValue = value; }
      }
      /// <summary>
      /// Checksum.
      /// </summary>
      public uint Checksum
      {
         get { return checksum; }
         set { checksum = value; }
      }
   }
}
