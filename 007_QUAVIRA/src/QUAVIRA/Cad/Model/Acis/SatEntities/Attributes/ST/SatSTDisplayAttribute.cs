/*
 * Keeps one integer display value after the base st fields. It is read and written at the same
 * position, so a round trip preserves it.
 */
#nullable disable
using QUAVIRA.Cad.Base;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Attributes.ST;

public class SatSTDisplayAttribute : SatSTAttribute
{
  private int displayValue;
  public const string TagName = "display_attribute-st-attrib";

  public override string GetTag(int version) => "display_attribute-st-attrib";

  internal override void ReadFields(SatReaderBase a)
  {
    base.ReadFields(a);
    this.displayValue = a.ReadInt();
  }

  internal override void WriteFields(SatWriterBase a)
  {
    base.WriteFields(a);
    a.WriteInt(this.displayValue);
  }
}
