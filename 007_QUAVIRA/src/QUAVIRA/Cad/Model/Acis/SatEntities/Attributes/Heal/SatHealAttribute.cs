/*
 * Declares the root heal attribute; it adds no fields, and every heal tag in this group that
 * descends from it ends with its tag.
 */
#nullable disable

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Attributes.Heal;

public class SatHealAttribute : SatAttribute
{
  public const string TagName = "attrib_HH-attrib";

  public override string GetTag(int version) => "attrib_HH-attrib";
}
