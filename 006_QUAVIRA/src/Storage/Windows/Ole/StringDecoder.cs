using System.Text;
using System.IO;

namespace Storage.Windows.Ole
{
   /// <summary>
   /// Decodes bytes into a string of two-byte characters.
   /// </summary>
   internal class StringDecoder : IHashEncoder
   {
      /// <summary>
      /// The chunk size.
      /// </summary>
      public const int ChunkSize = 0x480;

      /// <summary>
      /// Translates the array of bytes into a string, up to the first zero
      /// character.
      /// </summary>
      /// <param name="bytes">The bytes to translate to text.</param>
      /// <returns>The translation.</returns>
      public string Encode(byte[] bytes)
      {
         // Two bytes make one character; a trailing odd byte is ignored, and input shorter than 2
         // bytes yields an empty string.
         int length = bytes.Length/2;
         if (length == 0)
            return "";
         System.Text.StringBuilder text = new System.Text.StringBuilder(length);
         MemoryStream stream = new MemoryStream(bytes);
         for (int index = 0; index < length; index++)
         {
            char chr = OleBinaryReader.ReadCharValue(stream);
            // Decoding stops at the first zero character, so anything after the terminator is
            // dropped.
            if (chr == 0)
               break;
            text.Append(chr);
         }
         return text.ToString();
      }

      /// <summary>
      /// Two bytes make one character here, so lengths in characters count double.
      /// </summary>
      /// <returns>true</returns>
      public bool IsUnicode()
      {
         return true;
      }
   }
}
