using System;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Model.Geometry {
  /// <summary>
  /// The AcGeLine3d class represents three-dimensional linear geometry.
  /// </summary>
  /// <remarks>
  /// The storage of a line is composed of start point and direction vector.
  /// </remarks>
  /// <since>2008</since>
  public class AcGeLine3d : AcGeLinearEnt3d {
    /// <summary>
    /// The primitive entity type.
    /// </summary>
    internal const int TypeCode = 19;
    /// <summary>
    /// Stored as start point plus direction; Direction is not normalized here, so its length is
    /// kept exactly as set or read.
    /// </summary>
    private Point3D start;
    private Vector3D direction;
    /// <summary>
    /// Gets or sets the start point.
    /// </summary>
    /// <since>2008</since>
    public Point3D Start {
      get { return this.start; }
      set { this.start = value; }
    }
    /// <summary>
    /// Gets or sets the direction vector of the line.
    /// </summary>
    /// <since>2010</since>
    public Vector3D Direction {
      get { return this.direction; }
      set { this.direction = value; }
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
      // An existing clone for this object is reused so shared geometry stays shared.
      AcGeLine3d clone = (AcGeLine3d) cloneContext.GetExistingClone(this);
      if (clone == null) {
        clone = new AcGeLine3d();
        // Registering before CopyFrom keeps the context consistent if copying reaches this object
        // again.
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
      AcGeLine3d that = (AcGeLine3d) from;
      this.start = that.start;
      this.direction = that.direction;
    }
    /// <since>2008</since>
    internal override int ObjectTypeCode {
      get { return TypeCode; }
    }
    /// <since>2008</since>
    internal override void ReadProperties(ReadContext context) {
      base.ReadProperties(context);
      // Order must match WriteProperties: start point, then direction.
      this.start = context.ReadPoint3D();
      this.direction = context.ReadVector3D();
    }
    /// <since>2008</since>
    internal override void WriteProperties(WriteContext context) {
      // The base writes the type code that CreateByTypeCode reads back.
      base.WriteProperties(context);
      context.WritePoint3D(this.start);
      context.WriteVector3D(this.direction);
    }
#endregion
#endregion
  }
}
