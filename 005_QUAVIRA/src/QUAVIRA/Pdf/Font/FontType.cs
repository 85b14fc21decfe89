/*
 * Enumerates Link, Embed and Subset, with default values 0, 1 and 2.
 */
namespace QUAVIRA.Pdf.Font;

public enum FontType
{
    Link,
    Embed,
    Subset
}
