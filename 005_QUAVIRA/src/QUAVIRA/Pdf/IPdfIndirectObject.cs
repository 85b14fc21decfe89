/*
 * Mutable object number, generation and value, as a PDF indirect object carries.
 */
namespace QUAVIRA.Pdf;

public interface IPdfIndirectObject
{
    int Generation { get; set; }

    int Number { get; set; }

    IPdfObject Value { get; set; }
}
