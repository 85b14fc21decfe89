/*
 * Stores two doubles after the face-face blend fields, the left range and then the right range.
 * The writer keeps the same order, since swapping them would exchange the two sides on the next
 * read.
 */
#nullable disable
using QUAVIRA.Cad.Base;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Attributes.Sys;

public class SatSysBlendFaceFaceBlendConstChamferAttribute : SatSysBlendFaceFaceBlendAttribute
{
  private double leftRange;
  private double rightRange;
  public const string TagName = "const_chamfer-ffblend-blend-sys-attrib";

  public override string GetTag(int version) => "const_chamfer-ffblend-blend-sys-attrib";

  internal override void ReadFields(SatReaderBase a)
  {
    base.ReadFields(a);
    this.leftRange = a.ReadDouble();
    this.rightRange = a.ReadDouble();
  }

  internal override void WriteFields(SatWriterBase a)
  {
    base.WriteFields(a);
    a.WriteDouble(this.leftRange);
    a.WriteDouble(this.rightRange);
  }
}
