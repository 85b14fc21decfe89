using System;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Model.Geometry {
  /// <summary>
  /// The AcGeLineSeg3d class represents three-dimensional line segment geometries.
  /// </summary>
  /// <remarks>
  /// The storage of a line segment is composed of a start point and a vector from start to end.
  /// </remarks>
  /// <since>2008</since>
  public class AcGeLineSeg3d : AcGeLinearEnt3d {
    /// <summary>
    /// The primitive entity type.
    /// </summary>
    internal const int TypeCode = 23;
    private Point3D start;
    /// <summary>
    /// Delta is the full vector from start to end, so the end point is start plus delta, e.g. start
    /// (1,2,0) and delta (3,0,0) give end (4,2,0).
    /// </summary>
    private Vector3D delta;
    /// <summary>
    /// Gets or sets the start point.
    /// </summary>
    /// <since>2008</since>
    public Point3D Start {
      get { return this.start; }
      set { this.start = value; }
    }
    /// <summary>
    /// Gets or sets the vector from start to end.
    /// </summary>
    /// <since>2008</since>
    public Vector3D Delta {
      get { return this.delta; }
      set { this.delta = value; }
    }
#region DXF/DWG Save/Load Implementation

#region DXF/DWG Save Implementation
    /// <summary>
    /// Returns a copy of this object.
    /// </summary>
    /// <param name="cloneContext">context used for cloning</param>
    /// <returns>a copy of this object</returns>
    /// <since>2008</since>
    public override IGraphCloneable Clone(CloneContext cloneContext) {
      // Reuses the clone already made for this segment in the current context.
      AcGeLineSeg3d clone = (AcGeLineSeg3d) cloneContext.GetExistingClone(this);
      if (clone == null) {
        clone = new AcGeLineSeg3d();
        // Registered before copying, as with the other curves.
        cloneContext.RegisterClone(this, clone);
        clone.CopyFrom(this, cloneContext);
      }
      return clone;
    }

    /// <summary>
    /// Copies the state of the passed object to this object.
    /// </summary>
    /// <param name="from">object to copy state from</param>
    /// <param name="cloneContext">context for cloning</param>
    /// <since>2008</since>
    public override void CopyFrom(AcGeObject from, CloneContext cloneContext) {
      base.CopyFrom(from, cloneContext);
      AcGeLineSeg3d that = (AcGeLineSeg3d) from;
      this.start = that.start;
      this.delta = that.delta;
    }
    /// <since>2008</since>
    internal override int ObjectTypeCode {
      get { return TypeCode; }
    }
    /// <since>2008</since>
    internal override void ReadProperties(ReadContext context) {
      base.ReadProperties(context);
      // Read in the same order WriteProperties writes: start, then delta.
      this.start = context.ReadPoint3D();
      this.delta = context.ReadVector3D();
    }
    /// <since>2008</since>
    internal override void WriteProperties(WriteContext context) {
      // Type code first via the base, then the two fields.
      base.WriteProperties(context);
      context.WritePoint3D(this.start);
      context.WriteVector3D(this.delta);
    }
#endregion
#endregion
  }
}
