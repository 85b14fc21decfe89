/*
 * Forwards each write from a geometry entity's WriteProperties to the bit-coded writes of the DWG
 * entity writer's record writer, in call order, so DwgReadContext can read the values back in the
 * same sequence.
 */
using System;
using QUAVIRA.Cad.IO.Dwg;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Geometry {
  /// <summary>
  /// For DWG files.
  /// </summary>
  /// <since>2008</since>
  internal class DwgWriteContext : WriteContext {
    /// <since>2008</since>
    private DwgEntityWriter writer;
    /// <since>2008</since>
    public DwgWriteContext(DwgEntityWriter writer) {
      this.writer = writer;
    }
    /// <since>2008</since>
    public DxfVersion Version {
      // Arcs skip their parametric offset when this version counts as legacy, and the reader must
      // see the same version to stay aligned with the written values.
      get { return writer.Version; }
    }
    /// <since>2008</since>
    public void WriteBool(bool value) {
      writer.RecordWriter.WriteBit(value);
    }
    /// <since>2008</since>
    public void WriteInt16(short value) {
      writer.RecordWriter.WriteBitShort(value);
    }
    /// <since>2008</since>
    public void WriteInt32(int value) {
      writer.RecordWriter.WriteBitLong(value);
    }
    /// <since>2008</since>
    public void WriteDouble(double value) {
      writer.RecordWriter.WriteBitDouble(value);
    }
    /// <since>2008</since>
    public void WriteString(string value) {
      writer.RecordWriter.WriteString(value);
    }
    /// <since>2008</since>
    public void WritePoint3D(Point3D value) {
      writer.RecordWriter.WriteBitPoint3D(value);
    }
    /// <since>2008</since>
    public void WriteVector3D(Vector3D value) {
      writer.RecordWriter.WriteBitVector3D(value);
    }
  }
}
