/*
 * Declares the individual entity heal attribute, which adds no fields; its tag extends the root
 * heal tag.
 */
#nullable disable

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Attributes.Heal;

public class SatHealIndividualEntityAttribute : SatHealAttribute
{
  public const string TagName = "individual_entity_attribute-attrib_HH-attrib";

  public override string GetTag(int version) => "individual_entity_attribute-attrib_HH-attrib";
}
