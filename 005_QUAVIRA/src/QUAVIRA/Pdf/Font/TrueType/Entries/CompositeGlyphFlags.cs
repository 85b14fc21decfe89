/*
 * Bit masks for the flags word of a TrueType composite glyph component; each is a single bit, so
 * test one with a bitwise AND and combine several with OR.
 */
namespace Document.Pdf.Font.TrueType.Entries;

internal struct CompositeGlyphFlags
{
    public const short ArgsAreWords = 1;
    public const short ArgsAreXyValues = 2;
    public const short RoundXy = 4;
    public const short WeHaveAScale = 8;
    public const short MoreComponents = 32;
    public const short WeHaveAnXAndYScale = 64;
    public const short WeHaveATwoByTwo = 128;
    public const short WeHaveInstructions = 256;
    public const short UseMyMetrics = 512;
    public const short OverlapCompound = 1024;
    public const short ScaledComponentOffset = 2048;
    public const short UnscaledComponentOffset = 4096;
}
