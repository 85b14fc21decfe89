/*
 * Declares a stitch base heal attribute with no added fields; its tag adds a prefix to the
 * aggregate body tag.
 */
#nullable disable

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Attributes.Heal;

public class SatHealAggregateStitchBaseAttribute : SatHealAggregateBodyAttribute
{
  public const string TagName = "aggregate_stitch_base_attribute-aggregate_body_attribute-attrib_HH-attrib";

  public override string GetTag(int version) => "aggregate_stitch_base_attribute-aggregate_body_attribute-attrib_HH-attrib";
}
