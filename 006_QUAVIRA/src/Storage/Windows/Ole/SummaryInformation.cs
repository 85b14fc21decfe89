using System.IO;

namespace Storage.Windows.Ole
{
   /// <summary>
   /// The document summary information.  Contains the standard meta
   /// properties: Title, Author, Keywords, etc.
   /// </summary>
   internal class SummaryInformation : PropertySetHeader
   {
      /// <summary>
      /// Name of a summary information stream.
      /// </summary>
      public const string SummaryStreamName = "\x5SummaryInformation";

      /// <summary>
      /// Name of a summary information stream (including a parent storage
      /// name).
      /// </summary>
      public const string SummaryStoragePath = @"\"+SummaryStreamName;

      /// <summary>
      /// These are the property ids of the standard summary properties, for use with GetSection.
      /// </summary>
      public const uint TitleId = 0x02;
      public const uint SubjectId = 0x03;
      public const uint AuthorId = 0x04;
      public const uint KeywordsId = 0x05;
      public const uint CommentsId = 0x06;
      public const uint TemplateId = 0x07;
      public const uint LastAuthorId = 0x08;
      public const uint RevisionNumberId = 0x09;
      public const uint EditTimeId = 0x0a;
      public const uint LastPrintedTimeId = 0x0b;
      public const uint CreateTimeId = 0x0c;
      public const uint LastSavedTimeId = 0x0d;
      public const uint PageCountId = 0x0e;
      public const uint WordCountId = 0x0f;
      public const uint CharacterCountId = 0x10;
      public const uint ThumbnailId = 0x11;
      public const uint ApplicationNameId = 0x12;
      public const uint SecurityId = 0x13;

      /// <summary>
      /// Initializes an instance.
      /// </summary>
      /// <param name="reader">Data to be read.</param>
      internal SummaryInformation(BinaryReader reader) : base(reader)
      {
      }
   }
}
