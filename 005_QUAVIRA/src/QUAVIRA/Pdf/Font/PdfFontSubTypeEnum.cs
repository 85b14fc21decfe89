/*
 * Lists the seven PDF font subtypes, from Type0 through CIDFontType2.
 */
namespace QUAVIRA.Pdf.Font;

public enum PdfFontSubTypeEnum
{
    Type0,
    Type1,
    MMType1,
    Type3,
    TrueType,
    CIDFontType0,
    CIDFontType2
}
