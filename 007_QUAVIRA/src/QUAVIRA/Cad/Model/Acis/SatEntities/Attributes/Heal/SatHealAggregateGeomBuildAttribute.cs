/*
 * Declares a geombuild heal attribute that only names its tag, built as its own prefix plus the
 * parent's tag; reading and writing are inherited unchanged.
 */
#nullable disable

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Attributes.Heal;

public class SatHealAggregateGeomBuildAttribute : SatHealAggregateGeomBuildBaseAttribute
{
  public const string TagName = "aggregate_geombuild_attribute-aggregate_geombuild_base_attribute-aggregate_body_attribute-attrib_HH-attrib";

  public override string GetTag(int version) => "aggregate_geombuild_attribute-aggregate_geombuild_base_attribute-aggregate_body_attribute-attrib_HH-attrib";
}
