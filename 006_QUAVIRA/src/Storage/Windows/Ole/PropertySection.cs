using System.IO;

namespace Storage.Windows.Ole
{
   /// <summary>
   /// A section header with its offsets and an optional
   /// <see cref="PropertyDictionary"/>.
   /// </summary>
   internal class PropertySection
   {
      /// <summary>
      /// Bookkeeping info.
      /// </summary>
      public readonly ClipboardFormatName header;

      /// <summary>
      /// The size.
      /// </summary>
      public readonly int size;

      /// <summary>
      /// The code page offset.
      /// </summary>
      public readonly int codePageOffset;

      /// <summary>
      /// The thumbnail offset.
      /// </summary>
      public readonly int thumbnailOffset;

      /// <summary>
      /// The number of properties.
      /// </summary>
      public readonly int propertyCount;

      /// <summary>
      /// Additional header info, or null if not present.
      /// </summary>
      public readonly PropertyDictionary dictionary;

      /// <summary>
      /// Initializes an instance.
      /// </summary>
      /// <param name="reader">Data to be read.</param>
      public PropertySection(BinaryReader reader)
      {
         // The field order here is the on-disk order. Reordering these reads would shift every
         // later value.
         header = new ClipboardFormatName(reader,false);
         int dictionaryFlag = reader.ReadInt32();
         size = reader.ReadInt32();
         propertyCount = reader.ReadInt32();
         codePageOffset = reader.ReadInt32();
         // These 12 bytes fall between the code page and thumbnail offsets and are not kept.
         OleBinaryReader.SkipReaderBytes(reader,12);
         thumbnailOffset = reader.ReadInt32();
         OleBinaryReader.SkipReaderBytes(reader,4);
         // The dictionary follows immediately after the fixed fields, and only when the flag is
         // nonzero.
         dictionary = dictionaryFlag != 0 ? new PropertyDictionary(reader) : null;
      }
   }
}
