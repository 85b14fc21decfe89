using System;
using System.IO;

namespace Storage.Windows.Ole
{
   /// <summary>
   /// GUID-name pair.
   /// </summary>
   internal class FormatIdentifier
   {
      /// <summary>
      /// The identifier.
      /// </summary>
      public readonly Guid formatId;

      /// <summary>
      /// The name belonging to the identifier.
      /// </summary>
      public readonly string formatName;

      /// <summary>
      /// Initializes an instance.
      /// </summary>
      /// <param name="stream">Data to be read.</param>
      /// <param name="encoder">Decoder for strings of the data.</param>
      public FormatIdentifier(Stream stream, IHashEncoder encoder) 
      {
         // The GUID is read first, then the decoded name straight after it, from the same stream.
         formatId = OleBinaryReader.ReadGuidValue(stream);
         formatName = OleBinaryReader.ReadDecodedString(stream,encoder);
      }
   }
}
