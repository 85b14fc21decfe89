/*
 * Reads and writes a colour as three doubles after the base st fields, stored in the X, Y and Z
 * components of a vector. The writer emits them in the same X, Y, Z order the reader expects.
 */
#nullable disable
using QUAVIRA.Cad.Base;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Attributes.ST;

public class SatSTRGBAttribute : SatSTAttribute
{
  private Vector3D color;
  public const string TagName = "rgb_color-st-attrib";

  public override string GetTag(int version) => "rgb_color-st-attrib";

  internal override void ReadFields(SatReaderBase a)
  {
    base.ReadFields(a);
    this.color.X = a.ReadDouble();
    this.color.Y = a.ReadDouble();
    this.color.Z = a.ReadDouble();
  }

  internal override void WriteFields(SatWriterBase a)
  {
    base.WriteFields(a);
    a.WriteDouble(this.color.X);
    a.WriteDouble(this.color.Y);
    a.WriteDouble(this.color.Z);
  }
}
