/*
 * Reads geometry values from DXF group values using one fixed code per kind: 40 for doubles, 70
 * for shorts and booleans, 90 for 32-bit integers, 1 for strings and 10 for points and vectors.
 * Because points and vectors share code 10, only their order tells them apart.
 */
using System;
using QUAVIRA.Cad.IO;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Geometry {
  /// <summary>
  /// For DXF files.
  /// </summary>
  /// <since>2008</since>
  internal class DxfReadContext : ReadContext {
    /// <since>2008</since>
    private DxfReader reader;
    /// <since>2008</since>
    private DxfVersion version;
    /// <since>2008</since>
    public DxfReadContext(DxfReader reader) {
      this.reader = reader;
      // The version is taken once from the header, so the header must already be loaded when this
      // context is built.
      this.version = reader.Model.Header.AcadVersion;
    }
    /// <since>2008</since>
    public DxfVersion Version {
      get { return version; }
    }
    /// <since>2008</since>
    public bool ReadBool() {
      // Any nonzero short counts as true, so a stored 2 reads as true.
      return reader.ReadShort(70) != 0;
    }
    /// <since>2008</since>
    public double ReadDouble() {
      return reader.ReadDouble(40);
    }
    /// <since>2008</since>
    public short ReadInt16() {
      return reader.ReadShort(70);
    }
    /// <since>2008</since>
    public int ReadInt32() {
      return reader.ReadInt(90);
    }
    /// <since>2008</since>
    public string ReadString() {
      return reader.ReadString(1);
    }
    /// <since>2008</since>
    public Point3D ReadPoint3D() {
      return reader.ReadPoint3D(10);
    }
    /// <since>2008</since>
    public Vector3D ReadVector3D() {
      return reader.ReadVector3D(10);
    }
  }
}
