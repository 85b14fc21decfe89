/*
 * Adds one toggle option after the entity geombuild fields. Both read and write call the base
 * first, so the option is written last.
 */
#nullable disable

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Attributes.Heal;

public class SatHealFaceGeomBuildAttribute : SatHealEntityGeomBuildAttribute
{
  private ToggleOptions.ToggleOption01 option;
  public const string TagName = "attrib_hh_face_geombuild-attrib_entity_geombuild-individual_entity_attribute-attrib_HH-attrib";

  public override string GetTag(int version) => "attrib_hh_face_geombuild-attrib_entity_geombuild-individual_entity_attribute-attrib_HH-attrib";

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
