/*
 * Any PDF object able to serialize itself to an ExtendedPdfOutput.
 */
namespace QUAVIRA.Pdf;

public interface IPdfObject
{
    void Write(ExtendedPdfOutput output);
}
