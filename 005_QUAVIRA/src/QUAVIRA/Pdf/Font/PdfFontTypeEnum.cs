/*
 * Five font categories, Type0 through CIDFont, with default values 0 to 4.
 */
namespace QUAVIRA.Pdf.Font;

public enum PdfFontTypeEnum
{
    Type0,
    Type1,
    Type3,
    TrueType,
    CIDFont
}
