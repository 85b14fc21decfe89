/*
 * Declares the rbase attribute, whose tag is "rbase-attrib" for any version and which adds no
 * fields.
 */
#nullable disable

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Attributes.RBase;

public class SatRBaseAttribute : SatAttribute
{
  public const string TagName = "rbase-attrib";

  public override string GetTag(int version) => "rbase-attrib";
}
