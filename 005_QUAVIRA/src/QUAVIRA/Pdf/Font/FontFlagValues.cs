/*
 * Integer flag constants where several names share one value (1, 2, 4 or 8), so any of those names
 * matches the others.
 */
namespace QUAVIRA.Pdf.Font;

internal static class FontFlagValues
{
    public const int FlagOne = 1;

    public const int FlagOneAlt = 1;

    public const int FlagTwo = 2;

    public const int FlagTwoAlt = 2;

    public const int FlagFour = 4;

    public const int FlagFourAlt = 4;

    public const int FlagFourB = 4;

    public const int FlagTwoB = 2;

    public const int FlagTwoC = 2;

    public const int FlagTwoD = 2;

    public const int FlagEight = 8;

    public const int FlagFourC = 4;

    public const int FlagTwoE = 2;

    public const int FlagTwoF = 2;
}
