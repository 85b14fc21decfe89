/*
 * Reads and writes a render attribute: after the base fields come a material pointer, an entity
 * pointer, an integer render value, a transform count and, when that count is positive, one
 * transform. Pointers are read as indices and bound later through callbacks registered with the
 * reader.
 */
#nullable disable
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Model.Acis.SatEntities.RH_Entities;
using QUAVIRA.IO;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Attributes.RBase;

public class SatRBaseRenderAttribute : SatRBaseAttribute
{
  private SatRhMaterialEntity material;
  private SatEntity entity;
  private int renderValue;
  private int transformCount;
  private SatTransform transform;
  public const string TagName = "render-rbase-attrib";

  public override string GetTag(int version) => "render-rbase-attrib";

  internal override void ReadFields(SatReaderBase a)
  {
    base.ReadFields(a);
    int materialPointer = a.ReadPointer();
    // The material entity is not yet available while reading, so SetMaterial is queued to run once
    // the entity at this index is resolved; the cast there expects a material entity.
    a.RegisterEntity(materialPointer, new SatEntityHandler(this.SetMaterial));
    int entityPointer = a.ReadPointer();
    a.RegisterEntity(entityPointer, new SatEntityHandler(this.SetEntity));
    this.renderValue = a.ReadInt();
    this.transformCount = a.ReadInt();
    // A count of zero or less ends the record and leaves transform null; the writer applies the
    // same test, so both sides agree on the layout.
    if (this.transformCount <= 0)
      return;
    this.transform = new SatTransform();
    this.transform.ReadFields(a);
  }

  internal override void WriteFields(SatWriterBase a)
  {
    base.WriteFields(a);
    a.WritePointer(material);
    a.WritePointer(this.entity);
    a.WriteInt(this.renderValue);
    a.WriteInt(this.transformCount);
    if (this.transformCount <= 0)
      return;
    this.transform.WriteFields(a);
  }

  private void SetMaterial(SatEntity a) => this.material = (SatRhMaterialEntity) a;

  private void SetEntity(SatEntity a) => this.entity = a;
}
