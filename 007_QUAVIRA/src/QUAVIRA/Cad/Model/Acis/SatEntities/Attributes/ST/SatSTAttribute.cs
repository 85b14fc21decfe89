#nullable disable

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Attributes.ST;

/// <summary>
/// Base for st-attrib records. It adds no fields of its own.
/// </summary>
public class SatSTAttribute : SatAttribute
{
  public const string TagName = "st-attrib";

  public override string GetTag(int version) => "st-attrib";
}
