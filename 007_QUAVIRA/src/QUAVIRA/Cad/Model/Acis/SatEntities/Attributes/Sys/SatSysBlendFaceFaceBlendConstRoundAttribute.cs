/*
 * Adds one double radius after the inherited face-face blend fields. It is read and written at the
 * same position, so the value survives a round trip.
 */
#nullable disable
using QUAVIRA.Cad.Base;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Attributes.Sys;

public class SatSysBlendFaceFaceBlendConstRoundAttribute : SatSysBlendFaceFaceBlendAttribute
{
  private double radius;
  public const string TagName = "const_round-ffblend-blend-sys-attrib";

  public override string GetTag(int version) => "const_round-ffblend-blend-sys-attrib";

  internal override void ReadFields(SatReaderBase a)
  {
    base.ReadFields(a);
    this.radius = a.ReadDouble();
  }

  internal override void WriteFields(SatWriterBase a)
  {
    base.WriteFields(a);
    a.WriteDouble(this.radius);
  }
}
