/*
 * Declares a heal attribute with no fields of its own; its tag is its own prefix placed in front
 * of the base heal tag.
 */
#nullable disable

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Attributes.Heal;

public class SatHealAggregateBodyAttribute : SatHealAttribute
{
  public const string TagName = "aggregate_body_attribute-attrib_HH-attrib";

  public override string GetTag(int version) => "aggregate_body_attribute-attrib_HH-attrib";
}
