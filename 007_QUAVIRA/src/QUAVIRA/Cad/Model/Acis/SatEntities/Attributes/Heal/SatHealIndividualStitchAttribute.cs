/*
 * Declares an individual stitch heal attribute with no fields of its own; its tag puts its prefix
 * in front of the stitch base entity tag.
 */
#nullable disable

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Attributes.Heal;

public class SatHealIndividualStitchAttribute : SatHealStitchBaseEntityAttribute
{
  public const string TagName = "individual_stitch_attribute-stitch_base_entity_attribute-individual_entity_attribute-attrib_HH-attrib";

  public override string GetTag(int version) => "individual_stitch_attribute-stitch_base_entity_attribute-individual_entity_attribute-attrib_HH-attrib";
}
