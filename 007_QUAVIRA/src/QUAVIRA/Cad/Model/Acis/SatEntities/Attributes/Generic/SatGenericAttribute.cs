/*
 * Declares the generic attribute, whose tag is "gen-attrib" for any version and which adds no
 * fields to the base record.
 */
#nullable disable

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Attributes.Generic;

public class SatGenericAttribute : SatAttribute
{
  public const string TagName = "gen-attrib";

  public override string GetTag(int version) => "gen-attrib";
}
