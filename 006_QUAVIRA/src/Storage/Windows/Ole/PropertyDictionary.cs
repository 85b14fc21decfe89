using System.IO;
using System.Text;

namespace Storage.Windows.Ole
{
   /// <summary>
   /// A set of up to three names, optionally followed by a nested
   /// <see cref="PageSetup"/>.
   /// </summary>
   internal class PropertyDictionary
   {
      /// <summary>
      /// The name of the first.
      /// </summary>
      public readonly string primaryName;

      /// <summary>
      /// The name of the second.
      /// </summary>
      public readonly string secondaryName;

      /// <summary>
      /// The name of the third.
      /// </summary>
      public readonly string tertiaryName;

      /// <summary>
      /// Where to read more header info from.
      /// </summary>
      public readonly PageSetup nestedDictionary;

      /// <summary>
      /// Initializes an instance.
      /// </summary>
      /// <param name="reader">Data to be read.</param>
      public PropertyDictionary(BinaryReader reader)
      {
         // The four offsets are relative to this position; an offset of zero means the entry is
         // absent.
         long start = reader.BaseStream.Position;
         ushort primaryOffset = reader.ReadUInt16();
         ushort secondaryOffset = reader.ReadUInt16();
         ushort tertiaryOffset = reader.ReadUInt16();
         ushort nestedOffset = reader.ReadUInt16();
         primaryName = ReadString(reader,start,primaryOffset);
         secondaryName = ReadString(reader,start,secondaryOffset);
         tertiaryName = ReadString(reader,start,tertiaryOffset);
         // The nested PageSetup is read last, and only when its offset is nonzero.
         if (nestedOffset != 0)
         {
            reader.BaseStream.Position = start+nestedOffset;
            nestedDictionary = new PageSetup(reader);
         }
         else
         {
            nestedDictionary = null;
         }
      }

      /// <summary>
      /// Reads a zero-terminated string of the reader.
      /// </summary>
      /// <param name="reader">Data to be read.</param>
      /// <param name="start">Position of the reader, when this
      /// function is first invoked.</param>
      /// <param name="offset">Relative position of the reader.</param>
      /// <returns>The read string, or null if the position is zero.</returns>
      private static string ReadString(BinaryReader reader, long start, int offset)
      {
         if (offset == 0)
            return null;
         reader.BaseStream.Position = start+offset;
         while (reader.ReadByte() != 0);
         // The length includes the terminating zero. For example, an offset of 8 with the zero at
         // start+12 gives 13-8 = 5 bytes.
         int length = (int)(reader.BaseStream.Position - start) - offset;
         reader.BaseStream.Position = start+offset;
         byte[] buf = reader.ReadBytes(length);
         return OleBinaryReader.AnsiEncoding.GetString(buf);
      }
   }
}
