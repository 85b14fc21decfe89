#nullable disable
namespace QUAVIRA.Cad.Model;

/// <summary>
///   Line weight constants.
/// </summary>
/// <remarks>
/// <para>Line weights are implicitly capped to 2.11 mm, or code 211.</para>
/// </remarks>
public static class LineWeights
{
  /// <summary>
  ///   Standard line weight. Basically same as ByBlock.
  /// </summary>
  public const short Standard = -3;

  /// <summary>
  /// Negative codes defer to the enclosing block or the layer. They are not widths.
  /// </summary>
  public const short ByBlock = -2;
  public const short ByLayer = -1;
  /// <summary>
  /// Non-negative codes are hundredths of a millimetre, so W25 is 0.25 mm.
  /// </summary>
  public const short W0 = 0;
  public const short W5 = 5;
  public const short W9 = 9;
  public const short W13 = 13;
  public const short W15 = 15;
  /// <summary>
  /// Only these listed steps are defined. In-between values like 22 are not named constants, so a
  /// caller has to map them onto a listed step itself.
  /// </summary>
  public const short W18 = 18;
  public const short W20 = 20;
  public const short W25 = 25;
  public const short W30 = 30;
  public const short W35 = 35;
  public const short W40 = 40;
  public const short W50 = 50;
  public const short W53 = 53;
  public const short W60 = 60;
  public const short W70 = 70;
  public const short W80 = 80;
  public const short W90 = 90;
  public const short W100 = 100;
  public const short W106 = 106;
  public const short W120 = 120;
  public const short W140 = 140;
  public const short W158 = 158;
  public const short W200 = 200;

  /// <summary>
  ///   Maximum line weight.
  /// </summary>
  public const short W211 = 211;
}
