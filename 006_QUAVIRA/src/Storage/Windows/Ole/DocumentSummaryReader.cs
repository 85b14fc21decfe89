/*
 * Names the document summary property-set stream and the numeric ids of the properties it can
 * hold. All parsing is inherited from PropertySetHeader through the constructor.
 */
using System.IO;

namespace Storage.Windows.Ole {
  internal class DocumentSummaryReader : PropertySetHeader {
    /// <summary>
    /// The stream name begins with the control character U+0005, which is part of the stored name.
    /// </summary>
    public const string DocumentSummaryStreamName = "\u0005DocumentSummaryInformation";
    public const string DocumentSummaryStoragePath = "\\" + DocumentSummaryStreamName;

    /// <summary>
    /// These ids are compared against the property ids read from the set.
    /// </summary>
    public const uint Category = 2;
    public const uint PresentationFormat = 3;
    public const uint ByteCount = 4;
    public const uint LineCount = 5;
    public const uint ParagraphCount = 6;
    public const uint SlideCount = 7;
    public const uint NoteCount = 8;
    public const uint HiddenCount = 9;
    public const uint MmClipCount = 10;
    public const uint ScaleCrop = 11;
    public const uint HeadingPairs = 12;
    public const uint TitlesOfParts = 13;
    public const uint Manager = 14;
    public const uint Company = 15;
    public const uint LinksUpToDate = 16;

    public DocumentSummaryReader(BinaryReader source) : base(source) { }
  }
}
