/*
 * Three negative short line weight codes, equal to the matching constants in LineWeights.
 */
#nullable disable
namespace QUAVIRA.Cad.Model;

/// <summary>
///   LineWeight values.
/// </summary>
public static class LineWeight
{
  public const short Standard = -3;
  public const short ByBlock = -2;
  public const short ByLayer = -1;
}
