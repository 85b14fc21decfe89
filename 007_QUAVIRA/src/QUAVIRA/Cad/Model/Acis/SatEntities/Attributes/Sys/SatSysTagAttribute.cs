/*
 * Serializes a tag attribute whose toggle decides the payload. When the toggle is enabled an
 * integer tag index follows; otherwise a pointer to the tagged entity follows, which is bound
 * later through SetTaggedEntity. The toggle is written first so a reader takes the matching
 * branch.
 */
#nullable disable
using QUAVIRA.Cad.Base;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Attributes.Sys;

public class SatSysTagAttribute : SatSysAttribute
{
  private ToggleOptions.ToggleOption29 tagOption;
  private SatEntity taggedEntity;
  private int tagIndex;
  public const string TagName = "tag-sys-attrib";

  public override string GetTag(int version) => "tag-sys-attrib";

  internal override void ReadFields(SatReaderBase a)
  {
    base.ReadFields(a);
    // The toggle is built from the reader and consumes its token before the branch below reads
    // anything.
    this.tagOption = new ToggleOptions.ToggleOption29(a);
    if (this.tagOption.IsEnabled)
    {
      this.tagIndex = a.ReadInt();
    }
    else
    {
      int pointer = a.ReadPointer();
      a.RegisterEntity(pointer, new SatEntityHandler(this.SetTaggedEntity));
    }
  }

  internal override void WriteFields(SatWriterBase a)
  {
    base.WriteFields(a);
    a.WriteSymbol(this.tagOption);
    // Only one of tagIndex and taggedEntity matters for a given toggle state; the other keeps its
    // default and is not written.
    if (this.tagOption.IsEnabled)
      a.WriteInt(this.tagIndex);
    else
      a.WritePointer(this.taggedEntity);
  }

  private void SetTaggedEntity(SatEntity a) => this.taggedEntity = a;
}
