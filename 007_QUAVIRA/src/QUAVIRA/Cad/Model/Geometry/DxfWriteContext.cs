/*
 * Writes geometry values as DXF group values using the codes DxfReadContext expects: 40 for
 * doubles, 70 for shorts and booleans, 90 for 32-bit integers, 1 for strings and 10 for both
 * points and vectors.
 */
using System;
using QUAVIRA.Cad.IO;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Geometry {
  /// <summary>
  /// For DXF files.
  /// </summary>
  /// <since>2008</since>
  internal class DxfWriteContext : WriteContext {
    /// <since>2008</since>
    private DxfWriter writer;
    /// <since>2008</since>
    public DxfWriteContext(DxfWriter writer) {
      this.writer = writer;
    }
    /// <since>2008</since>
    public DxfVersion Version {
      get { return writer.Version; }
    }
    /// <since>2008</since>
    public void WriteBool(bool value) {
      // A boolean goes out as a 16-bit integer under code 70, which ReadBool turns back into true
      // when the value is nonzero.
      writer.WriteBoolAsInt16(70, value);
    }
    /// <since>2008</since>
    public void WriteInt16(short value) {
      writer.WriteValue(70, value);
    }
    /// <since>2008</since>
    public void WriteInt32(int value) {
      writer.WriteValue(90, value);
    }
    /// <since>2008</since>
    public void WriteDouble(double value) {
      writer.WriteValue(40, value);
    }
    /// <since>2008</since>
    public void WriteString(string value) {
      writer.WriteValue(1, value);
    }
    /// <since>2008</since>
    public void WritePoint3D(Point3D value) {
      writer.WritePoint3D(10, value);
    }
    /// <since>2008</since>
    public void WriteVector3D(Vector3D value) {
      writer.WriteVector3D(10, value);
    }
  }
}
