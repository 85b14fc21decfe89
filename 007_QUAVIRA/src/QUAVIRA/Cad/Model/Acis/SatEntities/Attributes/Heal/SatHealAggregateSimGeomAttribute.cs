/*
 * Adds one toggle option after the simgeom base fields, with the base called first when reading
 * and when writing. The tag is its prefix joined to the parent's tag.
 */
#nullable disable

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Attributes.Heal;

public class SatHealAggregateSimGeomAttribute : SatHealAggregateSimGeomBaseAttribute
{
  private ToggleOptions.ToggleOption01 option;
  public const string TagName = "aggregate_simgeom_attribute-aggregate_simgeom_base_attributeattrib";

  public override string GetTag(int version) => "aggregate_simgeom_attribute-aggregate_simgeom_base_attributeattrib";

  internal override void ReadFields(SatReaderBase a)
  {
    base.ReadFields(a);
    a.ReadFlag(this.option);
  }

  internal override void WriteFields(SatWriterBase a)
  {
    base.WriteFields(a);
    a.WriteSymbol(this.option);
  }
}
