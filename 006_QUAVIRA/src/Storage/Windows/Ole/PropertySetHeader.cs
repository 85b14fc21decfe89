using System;
using System.IO;
using System.Text;

namespace Storage.Windows.Ole
{
   /// <summary>
   /// The header of a property set stream, holding one or two sections.
   /// </summary>
   internal class PropertySetHeader
   {
      /// <summary>
      /// GUID identifying the format of the first section.
      /// </summary>
      public static readonly Guid firstSectionFormatId = Guid.Parse(StringTable.GetString(0x3ED7));

      /// <summary>
      /// GUID identifying the format of the second section.
      /// </summary>
      public static readonly Guid secondSectionFormatId = Guid.Parse(StringTable.GetString(0x3E98));

      /// <summary>
      /// The version of the property set.
      /// </summary>
      public readonly int version;

      /// <summary>
      /// The identifier stored in the header.
      /// </summary>
      public readonly Guid headerFormatId;

      /// <summary>
      /// The format identifier of the first section.
      /// </summary>
      public readonly Guid sectionFormatId;

      /// <summary>
      /// The first section.
      /// </summary>
      public readonly PropertySetStream primarySection;

      /// <summary>
      /// The second section, or null if there is only one section.
      /// </summary>
      public readonly PropertySetStream secondarySection;

      /// <summary>
      /// Initializes an instance.
      /// </summary>
      /// <param name="reader">Data to be read.</param>
      public PropertySetHeader(BinaryReader reader)
      {
         // Section offsets in the header are relative to this position.
         long start = reader.BaseStream.Position;
         ushort byteOrder = reader.ReadUInt16();
         // Only the value 0xfFFE is accepted; any other byte order mark fails.
         if (byteOrder != 0xfffe)
            throw new IOException(StringTable.GetString(0x39B6));

         version = reader.ReadInt32();
         headerFormatId = OleBinaryReader.ReadGuidValue(reader.BaseStream);
         // Only one or two sections are supported; any other count throws with the count appended
         // to the message.
         int sectionCount = reader.ReadInt32();
         if (sectionCount != 1 && sectionCount != 2)
         {
            throw new IOException(StringTable.GetString(0x39AE)+sectionCount.ToString());
         }

         sectionFormatId = OleBinaryReader.ReadGuidValue(reader.BaseStream);
         int firstOffset = reader.ReadInt32();
         int secondOffset;
         if (sectionCount == 2)
         {
            // The second section's format id is read only to advance the stream and is not kept.
            OleBinaryReader.ReadGuidValue(reader.BaseStream);
            secondOffset = reader.ReadInt32();
         }
         else
         {
            secondOffset = 0;
         }

         // The sections are read after the whole header, by seeking, so the order of offsets in
         // the file does not matter.
         reader.BaseStream.Position = start+firstOffset;
         primarySection = new PropertySetStream(reader);
         if (sectionCount == 2)
         {
            reader.BaseStream.Position = start+secondOffset;
            secondarySection = new PropertySetStream(reader);
         }
         else
         {
            secondarySection = null;
         }
      }
   }
}
