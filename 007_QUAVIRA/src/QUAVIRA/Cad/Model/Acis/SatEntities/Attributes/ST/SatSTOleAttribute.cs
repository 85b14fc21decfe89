/*
 * Declares an st attribute that only names its tag and adds no fields.
 */
#nullable disable

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Attributes.ST;

public class SatSTOleAttribute : SatSTAttribute
{
  public const string TagName = "ole_attribute-st-attrib";

  public override string GetTag(int version) => "ole_attribute-st-attrib";
}
