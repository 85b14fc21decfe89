/*
 * Holds one string name after the base st fields. It is read and written at the same place, so a
 * round trip keeps it.
 */
#nullable disable
using QUAVIRA.Cad.Base;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Attributes.ST;

public class SatSTNamedAttribute : SatSTAttribute
{
  private string name;
  public const string TagName = "named_attribute-st-attrib";

  public override string GetTag(int version) => "named_attribute-st-attrib";

  internal override void ReadFields(SatReaderBase a)
  {
    base.ReadFields(a);
    this.name = a.ReadString();
  }

  internal override void WriteFields(SatWriterBase a)
  {
    base.WriteFields(a);
    a.WriteString(this.name);
  }
}
