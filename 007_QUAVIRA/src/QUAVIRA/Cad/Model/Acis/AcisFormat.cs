/*
 * Holds the constants the ACIS code shares: a double for infinity, the '#' terminator as both a
 * char and a string, two end-of-data marker texts, a -1 "no index" sentinel, and a long run of
 * version numbers. Each version number is built once by AcisVersionUtil.ToVersionNumber from a
 * (major, minor) pair. GetDigitsForVersion maps a handful of exact version numbers to a digit
 * count and gives 0 for any other number. GetDefaultVersionCode gives 0 for any DxfVersion. The
 * class keeps no state beyond these values, and its static readonly fields are set once, in
 * textual order, during type initialization.
 */
namespace QUAVIRA.Cad.Model.Acis
{
   // Collection of ACIS static values.
   internal static class AcisFormat
   {
      /// <summary>
      /// Because this is const, the value is copied into calling code at compile time, so changing
      /// it means rebuilding every assembly that uses it. PositiveInfinity compares equal to
      /// itself, so an == test against it is exact. Negative infinity and NaN never match it.
      /// </summary>
      public const double InfinityValue = double.PositiveInfinity;

      /// <summary>
      /// The same character is written again as a literal in TerminatorText below, so the two must
      /// be changed together to stay in step.
      /// </summary>
      public const char TerminatorChar = '#';

      /// <summary>
      /// This differs from EndOfAsmDataMarker only in its middle word, so a check for one marker
      /// does not catch the other.
      /// </summary>
      public const string EndOfAcisDataMarker = "End-of-ACIS-data";

      public const string EndOfAsmDataMarker = "End-of-ASM-data";

      /// <summary>
      /// Returns 0 for every DxfVersion and never reads its argument.
      /// </summary>
      public static int GetDefaultVersionCode( DxfVersion version )
      {
         return 0;
      }

      /// <summary>
      /// Matches the version exactly against six values and returns the digit count paired with it.
      /// For example, 21600 gives 8 and 21800 gives 12. There are no ranges: a version between two
      /// listed values, such as 21650, or one below or above all of them, falls through to 0.
      /// </summary>
      public static int GetDigitsForVersion( int version )
      {
         int result;
         // Unlike the later cases, this one compares against a number built at type initialization
         // from (223, 0), not against a literal. Its value therefore follows
         // AcisVersionUtil.ToVersionNumber. Because it is tested first, it wins over any later
         // case it happens to equal.
         if ( version == AcisVersion223_0_Gate75 )
         {
            result = 32;
         }
         else if ( version == 21200 )
         {
            result = 26;
         }
         else if ( version == 21500 )
         {
            result = 24;
         }
         else if ( version == 21600 )
         {
            result = 8;
         }
         else if ( version == 21700 )
         {
            result = 4;
         }
         else if ( version == 21800 )
         {
            result = 12;
         }
         else
         {
            // Reached by every number not matched above, including zero and negative values.
            result = 0;
         }

         return result;
      }

      /// <summary>
      /// A one-character string "#" built once at type initialization, for places that need a
      /// string rather than a char. It is not derived from TerminatorChar.
      /// </summary>
      public static readonly string TerminatorText = '#'.ToString();

      /// <summary>
      /// Sentinel -1, which lies outside every valid zero-based index.
      /// </summary>
      public const int NoIndex = -1;

      /// <summary>
      /// Each gate field below is an int produced by ToVersionNumber from a (major, minor) pair.
      /// The gates are numbered in sequence, but their pairs do not rise with them: for example,
      /// Gate17 is (1, 6) and Gate18 is (1, 5).
      /// </summary>
      public static readonly int AcisVersion1_1_Gate01 = AcisVersionUtil.ToVersionNumber( 1, 1 );

      /// <summary>
      /// Built from the same (1, 1) pair as Gate01. Several neighbouring gates share a pair like
      /// this, so an == comparison cannot tell them apart.
      /// </summary>
      public static readonly int AcisVersion1_1_Gate02 = AcisVersionUtil.ToVersionNumber( 1, 1 );

      public static readonly int AcisVersion1_3_Gate03 = AcisVersionUtil.ToVersionNumber( 1, 3 );

      public static readonly int AcisVersion1_3_Gate04 = AcisVersionUtil.ToVersionNumber( 1, 3 );

      public static readonly int AcisVersion1_3_Gate05 = AcisVersionUtil.ToVersionNumber( 1, 3 );

      public static readonly int AcisVersion1_3_Gate06 = AcisVersionUtil.ToVersionNumber( 1, 3 );

      public static readonly int AcisVersion1_3_Gate07 = AcisVersionUtil.ToVersionNumber( 1, 3 );

      public static readonly int AcisVersion1_4_Gate08 = AcisVersionUtil.ToVersionNumber( 1, 4 );

      public static readonly int AcisVersion1_5_Gate09 = AcisVersionUtil.ToVersionNumber( 1, 5 );

      public static readonly int AcisVersion1_5_Gate10 = AcisVersionUtil.ToVersionNumber( 1, 5 );

      public static readonly int AcisVersion1_5_Gate11 = AcisVersionUtil.ToVersionNumber( 1, 5 );

      public static readonly int AcisVersion1_5_Gate12 = AcisVersionUtil.ToVersionNumber( 1, 5 );

      public static readonly int AcisVersion1_5_Gate13 = AcisVersionUtil.ToVersionNumber( 1, 5 );

      public static readonly int AcisVersion1_5_Gate14 = AcisVersionUtil.ToVersionNumber( 1, 5 );

      public static readonly int AcisVersion1_6_Gate15 = AcisVersionUtil.ToVersionNumber( 1, 6 );

      public static readonly int AcisVersion1_6_Gate16 = AcisVersionUtil.ToVersionNumber( 1, 6 );

      public static readonly int AcisVersion1_6_Gate17 = AcisVersionUtil.ToVersionNumber( 1, 6 );

      public static readonly int AcisVersion1_5_Gate18 = AcisVersionUtil.ToVersionNumber( 1, 5 );

      public static readonly int AcisVersion1_6_Gate19 = AcisVersionUtil.ToVersionNumber( 1, 6 );

      public static readonly int AcisVersion1_7_Gate20 = AcisVersionUtil.ToVersionNumber( 1, 7 );

      public static readonly int AcisVersion1_7_Gate21 = AcisVersionUtil.ToVersionNumber( 1, 7 );

      public static readonly int AcisVersion1_7_Gate22 = AcisVersionUtil.ToVersionNumber( 1, 7 );

      public static readonly int AcisVersion1_7_Gate23 = AcisVersionUtil.ToVersionNumber( 1, 7 );

      public static readonly int AcisVersion1_7_Gate24 = AcisVersionUtil.ToVersionNumber( 1, 7 );

      public static readonly int AcisVersion1_8_Gate25 = AcisVersionUtil.ToVersionNumber( 1, 8 );

      public static readonly int AcisVersion1_6_Gate26 = AcisVersionUtil.ToVersionNumber( 1, 6 );

      public static readonly int AcisVersion1_7_Gate27 = AcisVersionUtil.ToVersionNumber( 1, 7 );

      /// <summary>
      /// From Gate28 to Gate66 the major number climbs from 2 to 7, Gate67 to Gate77 use 208 to
      /// 227, and Gate78 to Gate82 drop back to majors between 1 and 5.
      /// </summary>
      public static readonly int AcisVersion2_0_Gate28 = AcisVersionUtil.ToVersionNumber( 2, 0 );

      public static readonly int AcisVersion2_0_Gate29 = AcisVersionUtil.ToVersionNumber( 2, 0 );

      public static readonly int AcisVersion2_1_Gate30 = AcisVersionUtil.ToVersionNumber( 2, 1 );

      public static readonly int AcisVersion2_2_Gate31 = AcisVersionUtil.ToVersionNumber( 2, 2 );

      public static readonly int AcisVersion2_2_Gate32 = AcisVersionUtil.ToVersionNumber( 2, 2 );

      public static readonly int AcisVersion2_2_Gate33 = AcisVersionUtil.ToVersionNumber( 2, 2 );

      public static readonly int AcisVersion2_2_Gate34 = AcisVersionUtil.ToVersionNumber( 2, 2 );

      public static readonly int AcisVersion2_2_Gate35 = AcisVersionUtil.ToVersionNumber( 2, 2 );

      public static readonly int AcisVersion3_0_Gate36 = AcisVersionUtil.ToVersionNumber( 3, 0 );

      public static readonly int AcisVersion2_1_Gate37 = AcisVersionUtil.ToVersionNumber( 2, 1 );

      public static readonly int AcisVersion3_0_Gate38 = AcisVersionUtil.ToVersionNumber( 3, 0 );

      public static readonly int AcisVersion3_0_Gate39 = AcisVersionUtil.ToVersionNumber( 3, 0 );

      public static readonly int AcisVersion4_0_Gate40 = AcisVersionUtil.ToVersionNumber( 4, 0 );

      public static readonly int AcisVersion4_0_Gate41 = AcisVersionUtil.ToVersionNumber( 4, 0 );

      public static readonly int AcisVersion4_0_Gate42 = AcisVersionUtil.ToVersionNumber( 4, 0 );

      public static readonly int AcisVersion4_0_Gate43 = AcisVersionUtil.ToVersionNumber( 4, 0 );

      public static readonly int AcisVersion4_0_Gate44 = AcisVersionUtil.ToVersionNumber( 4, 0 );

      public static readonly int AcisVersion4_0_Gate45 = AcisVersionUtil.ToVersionNumber( 4, 0 );

      public static readonly int AcisVersion5_0_Gate46 = AcisVersionUtil.ToVersionNumber( 5, 0 );

      public static readonly int AcisVersion5_0_Gate47 = AcisVersionUtil.ToVersionNumber( 5, 0 );

      public static readonly int AcisVersion5_0_Gate48 = AcisVersionUtil.ToVersionNumber( 5, 0 );

      public static readonly int AcisVersion5_0_Gate49 = AcisVersionUtil.ToVersionNumber( 5, 0 );

      public static readonly int AcisVersion5_0_Gate50 = AcisVersionUtil.ToVersionNumber( 5, 0 );

      public static readonly int AcisVersion5_0_Gate51 = AcisVersionUtil.ToVersionNumber( 5, 0 );

      public static readonly int AcisVersion6_0_Gate52 = AcisVersionUtil.ToVersionNumber( 6, 0 );

      public static readonly int AcisVersion5_2_Gate53 = AcisVersionUtil.ToVersionNumber( 5, 2 );

      public static readonly int AcisVersion6_0_Gate54 = AcisVersionUtil.ToVersionNumber( 6, 0 );

      public static readonly int AcisVersion6_0_Gate55 = AcisVersionUtil.ToVersionNumber( 6, 0 );

      public static readonly int AcisVersion6_0_Gate56 = AcisVersionUtil.ToVersionNumber( 6, 0 );

      public static readonly int AcisVersion6_0_Gate57 = AcisVersionUtil.ToVersionNumber( 6, 0 );

      public static readonly int AcisVersion6_0_Gate58 = AcisVersionUtil.ToVersionNumber( 6, 0 );

      public static readonly int AcisVersion6_0_Gate59 = AcisVersionUtil.ToVersionNumber( 6, 0 );

      public static readonly int AcisVersion7_0_Gate60 = AcisVersionUtil.ToVersionNumber( 7, 0 );

      public static readonly int AcisVersion7_0_Gate61 = AcisVersionUtil.ToVersionNumber( 7, 0 );

      public static readonly int AcisVersion7_0_Gate62 = AcisVersionUtil.ToVersionNumber( 7, 0 );

      public static readonly int AcisVersion7_0_Gate63 = AcisVersionUtil.ToVersionNumber( 7, 0 );

      public static readonly int AcisVersion7_0_Gate64 = AcisVersionUtil.ToVersionNumber( 7, 0 );

      public static readonly int AcisVersion7_0_Gate65 = AcisVersionUtil.ToVersionNumber( 7, 0 );

      public static readonly int AcisVersion7_0_Gate66 = AcisVersionUtil.ToVersionNumber( 7, 0 );

      /// <summary>
      /// Gate67 and Gate69 both use (212, 0), the same pair as AcisVersionDxf21.
      /// </summary>
      public static readonly int AcisVersion212_0_Gate67 = AcisVersionUtil.ToVersionNumber( 212, 0 );

      public static readonly int AcisVersion210_0_Gate68 = AcisVersionUtil.ToVersionNumber( 210, 0 );

      public static readonly int AcisVersion212_0_Gate69 = AcisVersionUtil.ToVersionNumber( 212, 0 );

      public static readonly int AcisVersion214_0_Gate70 = AcisVersionUtil.ToVersionNumber( 214, 0 );

      public static readonly int AcisVersion215_0_Gate71 = AcisVersionUtil.ToVersionNumber( 215, 0 );

      public static readonly int AcisVersion216_0_Gate72 = AcisVersionUtil.ToVersionNumber( 216, 0 );

      public static readonly int AcisVersion217_0_Gate73 = AcisVersionUtil.ToVersionNumber( 217, 0 );

      public static readonly int AcisVersion218_0_Gate74 = AcisVersionUtil.ToVersionNumber( 218, 0 );

      /// <summary>
      /// Same (223, 0) pair as AcisVersionDxf32. GetDigitsForVersion compares against this field
      /// and returns 32 on a match.
      /// </summary>
      public static readonly int AcisVersion223_0_Gate75 = AcisVersionUtil.ToVersionNumber( 223, 0 );

      /// <summary>
      /// Same (208, 0) pair as TypeIndexVersion.
      /// </summary>
      public static readonly int AcisVersion208_0_Gate76 = AcisVersionUtil.ToVersionNumber( 208, 0 );

      /// <summary>
      /// Same (227, 0) pair as AcisVersionSubCurveVersioned.
      /// </summary>
      public static readonly int AcisVersion227_0_Gate77 = AcisVersionUtil.ToVersionNumber( 227, 0 );

      public static readonly int AcisVersion1_6_Gate78 = AcisVersionUtil.ToVersionNumber( 1, 6 );

      public static readonly int AcisVersion2_1_Gate79 = AcisVersionUtil.ToVersionNumber( 2, 1 );

      public static readonly int AcisVersion2_0_Gate80 = AcisVersionUtil.ToVersionNumber( 2, 0 );

      public static readonly int AcisVersion4_0_Gate81 = AcisVersionUtil.ToVersionNumber( 4, 0 );

      public static readonly int AcisVersion5_0_Gate82 = AcisVersionUtil.ToVersionNumber( 5, 0 );

      /// <summary>
      /// Same (7, 0) pair as Gate60 through Gate66 and as PcurveVersion.
      /// </summary>
      public static readonly int AcisVersion7_0 = AcisVersionUtil.ToVersionNumber( 7, 0 );

      /// <summary>
      /// No other field in this class is built from (14, 0).
      /// </summary>
      public static readonly int AcisVersion14_0 = AcisVersionUtil.ToVersionNumber( 14, 0 );

      /// <summary>
      /// The newest SAT versions that a DXF of the version in the name holds: the versions
      /// GetDigitsForVersion gives 26 and 32 digits.
      /// </summary>
      public static readonly int AcisVersionDxf21 = AcisVersionUtil.ToVersionNumber( 212, 0 );

      /// <summary>
      /// Built from the same (223, 0) pair as AcisVersion223_0_Gate75, which GetDigitsForVersion
      /// maps to 32.
      /// </summary>
      public static readonly int AcisVersionDxf32 = AcisVersionUtil.ToVersionNumber( 223, 0 );

      /// <summary>
      /// From this version a sub-surface stores its type index after its tag.
      /// </summary>
      public static readonly int TypeIndexVersion = AcisVersionUtil.ToVersionNumber( 208, 0 );

      /// <summary>
      /// From this version a tolerant coedge stores its pcurve.
      /// </summary>
      public static readonly int PcurveVersion = AcisVersionUtil.ToVersionNumber( 7, 0 );

      /// <summary>
      /// From this version a sub-curve ends with its own version number.
      /// </summary>
      public static readonly int AcisVersionSubCurveVersioned = AcisVersionUtil.ToVersionNumber( 227, 0 );
   }
}
