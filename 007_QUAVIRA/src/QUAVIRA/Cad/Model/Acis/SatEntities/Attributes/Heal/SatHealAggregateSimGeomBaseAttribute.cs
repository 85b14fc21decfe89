/*
 * Declares the simgeom base attribute, which has no fields and derives straight from SatAttribute
 * rather than from the heal base.
 */
#nullable disable

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Attributes.Heal;

public class SatHealAggregateSimGeomBaseAttribute : SatAttribute
{
  public const string TagName = "aggregate_simgeom_base_attributeattrib";

  public override string GetTag(int version) => "aggregate_simgeom_base_attributeattrib";
}
