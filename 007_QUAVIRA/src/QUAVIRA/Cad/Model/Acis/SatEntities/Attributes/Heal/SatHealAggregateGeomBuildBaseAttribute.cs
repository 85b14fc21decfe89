/*
 * Declares an intermediate heal attribute with no added fields. Its tag extends the aggregate body
 * tag, and several option-carrying subclasses build on it.
 */
#nullable disable

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Attributes.Heal;

public class SatHealAggregateGeomBuildBaseAttribute : SatHealAggregateBodyAttribute
{
  public const string TagName = "aggregate_geombuild_base_attribute-aggregate_body_attribute-attrib_HH-attrib";

  public override string GetTag(int version) => "aggregate_geombuild_base_attribute-aggregate_body_attribute-attrib_HH-attrib";
}
