/*
 * Stream filter exposing its name and decode parameters as PDF objects and encoding a ByteBuffer.
 */
namespace QUAVIRA.Pdf;

public interface IFilter
{
    IPdfObject Name { get; }

    IPdfObject DecodeParameters { get; }

    bool HasDecodeParameters { get; }

    ByteBuffer Encode(ByteBuffer data);
}
