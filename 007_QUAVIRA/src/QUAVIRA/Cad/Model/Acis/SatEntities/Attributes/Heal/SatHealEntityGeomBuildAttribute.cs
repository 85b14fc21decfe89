/*
 * Declares the entity geombuild heal attribute with no added fields; its tag extends the
 * individual entity tag.
 */
#nullable disable

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Attributes.Heal;

public class SatHealEntityGeomBuildAttribute : SatHealIndividualEntityAttribute
{
  public const string TagName = "attrib_entity_geombuild-individual_entity_attribute-attrib_HH-attrib";

  public override string GetTag(int version) => "attrib_entity_geombuild-individual_entity_attribute-attrib_HH-attrib";
}
