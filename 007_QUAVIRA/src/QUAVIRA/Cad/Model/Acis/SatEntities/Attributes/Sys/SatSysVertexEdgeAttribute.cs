/*
 * Reads and writes a list of edge references, each paired with a vertex type. Reading first
 * collects every pointer index and type, then builds the record array and registers ResolveEdge
 * for each index other than -1, so edges are filled in as they resolve. Writing emits the count,
 * then each edge pointer, plus the type from AcisVersion212_0_Gate67 onward.
 */
#nullable disable
using System;
using System.Collections.Generic;
using QUAVIRA.Cad.Base;
using QUAVIRA.IO;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Attributes.Sys;

public class SatSysVertexEdgeAttribute : SatSysAttribute
{
  private SatSysVertexEdgeAttribute.VertexEdgeRecord[] records;
  private int[] edgeIndices;
  public const string TagName = "vertedge-sys-attrib";

  public override string GetTag(int version) => "vertedge-sys-attrib";

  internal override void ReadFields(SatReaderBase a)
  {
    base.ReadFields(a);
    int num = a.ReadInt();
    // A negative count throws OverflowException; a count of zero gives empty arrays and registers
    // nothing.
    if (num < 0)
      throw new OverflowException();
    List<int> indices = new List<int>();
    List<SatVertex.VertexTypeEnum> types = new List<SatVertex.VertexTypeEnum>();
    for (int index = 0; index < num; ++index)
    {
      indices.Add(a.ReadPointer());
      // Before AcisVersion212_0_Gate67 no type is stored, so each record gets Uninitialized; the
      // writer leaves the type out under the same test.
      if (a.Version >= AcisFormat.AcisVersion212_0_Gate67)
        types.Add((SatVertex.VertexTypeEnum) a.ReadInt());
      else
        types.Add(SatVertex.VertexTypeEnum.Uninitialized);
    }
    this.edgeIndices = indices.ToArray();
    this.records = new SatSysVertexEdgeAttribute.VertexEdgeRecord[this.edgeIndices.Length];
    for (int index = 0; index < this.records.Length; ++index)
    {
      this.records[index].VertexType = types[index];
      // An index of -1 registers no callback, so that record's Edge stays null.
      if (this.edgeIndices[index] != -1)
        a.RegisterEntity(this.edgeIndices[index], new SatEntityHandler(this.ResolveEdge));
    }
  }

  internal override void WriteFields(SatWriterBase a)
  {
    base.WriteFields(a);
    a.WriteInt(this.records.Length);
    for (int index = 0; index < this.records.Length; ++index)
    {
      a.WritePointer(records[index].Edge);
      if (a.Version >= AcisFormat.AcisVersion212_0_Gate67)
        a.WriteInt((int) this.records[index].VertexType);
    }
  }

  /// <summary>
  /// The callback cannot tell which record registered it, so it scans every slot and fills each one
  /// whose stored index equals the entity's Index. For example, if two records both hold index 7, a
  /// single call sets both.
  /// </summary>
  private void ResolveEdge(SatEntity a)
  {
    for (int index = 0; index < this.records.Length; ++index)
    {
      if (this.edgeIndices[index] == a.Index)
        this.records[index].Edge = (SatEdge) a;
    }
  }

  /// <summary>
  /// VertexEdgeRecord is a struct, so the loops assign through records[index] directly; copying an
  /// element into a local first would update only the copy.
  /// </summary>
  private struct VertexEdgeRecord
  {
    public SatEdge Edge;
    public SatVertex.VertexTypeEnum VertexType;
  }
}
