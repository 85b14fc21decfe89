/*
 * Extends the geombuild base heal attribute with a single toggle option. Base fields are handled
 * first in both directions, so the option stays last in the record. Its tag is its own prefix
 * followed by the parent's full tag.
 */
#nullable disable

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Attributes.Heal;

public class SatHealAggregateAnalyticSolverAttribute : SatHealAggregateGeomBuildBaseAttribute
{
  private ToggleOptions.ToggleOption01 option;
  public const string TagName = "aggregate_analytic_solver_attribute-aggregate_geombuild_base_attribute-aggregate_body_attribute-attrib_HH-attrib";

  public override string GetTag(int version) => "aggregate_analytic_solver_attribute-aggregate_geombuild_base_attribute-aggregate_body_attribute-attrib_HH-attrib";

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
