/*
 * Destination for byte ranges, with a flag telling whether filters should apply.
 */
namespace QUAVIRA.Pdf;

internal interface IStreamSink
{
    bool UseFilters { get; }

    void Write(byte[] data, int offset, int length);
}
