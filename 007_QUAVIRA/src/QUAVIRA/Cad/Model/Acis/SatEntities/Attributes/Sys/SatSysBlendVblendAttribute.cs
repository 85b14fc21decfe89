/*
 * Serializes a vertex blend attribute as a double blend value, a continuity chosen from a fixed
 * name list and, from AcisVersion4_0_Gate44 onward, a normal-or-inverse status. The two string
 * tables map the stored integers to the identifiers written in the file.
 */
#nullable disable
using QUAVIRA.Cad.Base;
using QUAVIRA.IO;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Attributes.Sys;

public class SatSysBlendVblendAttribute : SatSysBlendAttribute
{
  private int continuity;
  private int vblendStatus;
  private double blendValue;
  /// <summary>
  /// The stored integer is a position in this array, because ReadEnum fills the field and
  /// WriteIdentifier takes the same array and integer. Reordering the entries would change the
  /// meaning of saved values.
  /// </summary>
  public static readonly string[] EnumContinuityStatus = new string[4]
  {
    "C0",
    "C1_convexity",
    "C2_convexity",
    "third_order_convexity"
  };
  public static readonly string[] EnumVblendStatus = new string[2]
  {
    "normal",
    "inverse"
  };
  public const string TagName = "vblend-blend-sys-attrib";

  public override string GetTag(int version) => "vblend-blend-sys-attrib";

  internal override void ReadFields(SatReaderBase a)
  {
    base.ReadFields(a);
    this.blendValue = a.ReadDouble();
    this.continuity = a.ReadEnum(SatSysBlendVblendAttribute.EnumContinuityStatus);
    // Older files carry no status, so it defaults to 0, which is "normal". The writer skips the
    // status under the same version test, so the written layout matches what the reader expects
    // for that version.
    if (a.Version >= AcisFormat.AcisVersion4_0_Gate44)
      this.vblendStatus = a.ReadEnum(SatSysBlendVblendAttribute.EnumVblendStatus);
    else
      this.vblendStatus = 0;
  }

  internal override void WriteFields(SatWriterBase a)
  {
    base.WriteFields(a);
    a.WriteDouble(this.blendValue);
    a.WriteIdentifier(SatSysBlendVblendAttribute.EnumContinuityStatus, this.continuity);
    if (a.Version < AcisFormat.AcisVersion4_0_Gate44)
      return;
    a.WriteIdentifier(SatSysBlendVblendAttribute.EnumVblendStatus, this.vblendStatus);
  }
}
