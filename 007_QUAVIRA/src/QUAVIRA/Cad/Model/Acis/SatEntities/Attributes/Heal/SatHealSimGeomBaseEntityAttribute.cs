/*
 * Declares the simgeom base entity heal attribute with no added fields; its tag extends the
 * individual entity tag.
 */
#nullable disable

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Attributes.Heal;

public class SatHealSimGeomBaseEntityAttribute : SatHealIndividualEntityAttribute
{
  public const string TagName = "simgeom_base_entity_attribute-individual_entity_attribute-attrib_HH-attrib";

  public override string GetTag(int version) => "simgeom_base_entity_attribute-individual_entity_attribute-attrib_HH-attrib";
}
