/*
 * Stores one integer id after the base st fields. It is read and written at the same position, so
 * the id survives a round trip.
 */
#nullable disable
using QUAVIRA.Cad.Base;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Attributes.ST;

public class SatSTIDAttribute : SatSTAttribute
{
  private int id;
  public const string TagName = "id_attribute-st-attrib";

  public override string GetTag(int version) => "id_attribute-st-attrib";

  internal override void ReadFields(SatReaderBase a)
  {
    base.ReadFields(a);
    this.id = a.ReadInt();
  }

  internal override void WriteFields(SatWriterBase a)
  {
    base.WriteFields(a);
    a.WriteInt(this.id);
  }
}
