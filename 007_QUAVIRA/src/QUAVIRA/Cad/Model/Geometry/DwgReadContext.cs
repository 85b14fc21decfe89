/*
 * Forwards each read that a geometry entity makes in ReadProperties to the bit-coded reads of the
 * DWG entity reader. Values come back strictly in call order, so an entity must read its fields in
 * the same order its WriteProperties wrote them.
 */
using System;
using QUAVIRA.Cad.IO.Dwg;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Geometry {
  /// <summary>
  /// For DWG files.
  /// </summary>
  /// <since>2008</since>
  internal class DwgReadContext : ReadContext {
    /// <since>2008</since>
    private DwgEntityReader context;
    /// <since>2008</since>
    public DwgReadContext(DwgEntityReader context) {
      this.context = context;
    }
    /// <since>2008</since>
    public DxfVersion Version {
      // Entities check this version to decide whether a trailing parametric offset follows, so it
      // must be the version the data was written with.
      get { return context.FileVersion; }
    }
    /// <since>2008</since>
    public bool ReadBool() {
      // The current stream is fetched on every call, so reads follow whichever stream the reader
      // holds at that moment.
      return context.CurrentStream.ReadBit();
    }
    /// <since>2008</since>
    public double ReadDouble() {
      return context.CurrentStream.ReadBitDouble();
    }
    /// <since>2008</since>
    public short ReadInt16() {
      return context.CurrentStream.ReadBitShort();
    }
    /// <since>2008</since>
    public int ReadInt32() {
      return context.CurrentStream.ReadBitLong();
    }
    /// <since>2008</since>
    public string ReadString() {
      return context.CurrentStream.ReadString();
    }
    /// <since>2008</since>
    public Point3D ReadPoint3D() {
      return context.CurrentStream.ReadPoint3D();
    }
    /// <since>2008</since>
    public Vector3D ReadVector3D() {
      return context.CurrentStream.ReadVector3D();
    }
  }
}
