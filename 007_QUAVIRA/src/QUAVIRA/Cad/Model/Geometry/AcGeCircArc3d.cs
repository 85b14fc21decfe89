using System;
using QUAVIRA.Cad.Model.Objects.Associations;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Geometry {
  /// <summary>
  /// The AcGeCircArc3d class represents circular arcs in three-dimensional space.
  /// </summary>
  /// <remarks>
  /// The storage of a circular arc is composed of the center point and orientation of the arc,
  /// the start angle and end angle with respect to the reference axis, and the radius of curvature.
  /// </remarks>
  /// <since>2008</since>
  public class AcGeCircArc3d : AcGeCurve3d {
    /// <summary>
    /// The primitive entity type.
    /// </summary>
    internal const int TypeCode = 11;
    /// <summary>
    /// Fields are written and read in a fixed order (center, normal, reference axis, radius, start,
    /// end, offset); the order in WriteProperties and ReadProperties must match exactly or every
    /// later value in the stream shifts.
    /// </summary>
    private Point3D center;
    private double radius;
    /// <summary>
    /// Defaults to the Z axis so an arc built without setting a normal lies in the XY plane.
    /// </summary>
    private Vector3D normal = Vector3D.ZAxis;
    /// <summary>
    /// Defaults to the X axis, so angle 0 points along +X unless changed.
    /// </summary>
    private Vector3D referenceAxis = Vector3D.XAxis;
    private double startAngle;
    private double endAngle;
    private double paramOffset;
    /// <summary>
    /// Gets or sets the center of the circle.
    /// </summary>
    /// <since>2008</since>
    public Point3D Center {
      get { return this.center; }
      set { this.center = value; }
    }
    /// <summary>
    /// Gets or sets the radius the circle.
    /// </summary>
    /// <since>2008</since>
    public double Radius {
      get { return this.radius; }
      set { this.radius = value; }
    }
    /// <summary>
    /// Gets or sets the reference axis, defining what's 0 for StartAngle and EndAngle.
    /// </summary>
    /// <since>2008</since>
    public Vector3D ReferenceAxis {
      get { return this.referenceAxis; }
      set { this.referenceAxis = value; }
    }
    /// <summary>
    /// Gets or sets the start angle.
    /// </summary>
    /// <since>2008</since>
    public double StartAngle {
      get { return this.startAngle; }
      set { this.startAngle = value; }
    }
    /// <summary>
    /// Gets or sets the end angle.
    /// </summary>
    /// <since>2008</since>
    public double EndAngle {
      get { return this.endAngle; }
      set { this.endAngle = value; }
    }
    /// <summary>
    /// Gets or sets the parametric offset.
    /// </summary>
    /// <since>2008</since>
    public double ParamOffset {
      get { return this.paramOffset; }
      set { this.paramOffset = value; }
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
      // Looking up an existing clone first keeps shared references shared and stops endless
      // recursion when the same arc is reached twice in one clone graph.
      AcGeCircArc3d clone = (AcGeCircArc3d) cloneContext.GetExistingClone(this);
      if (clone == null) {
        clone = new AcGeCircArc3d();
        // Registered before CopyFrom so any cycle back to this arc during copying finds this clone
        // instead of making a second one.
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
      var that = (AcGeCircArc3d) from;
      this.center = that.center;
      this.radius = that.radius;
      // The normal has no public property, so copying and the file fields are the only ways it is
      // carried across.
      this.normal = that.normal;
      this.referenceAxis = that.referenceAxis;
      this.startAngle = that.startAngle;
      this.endAngle = that.endAngle;
      this.paramOffset = that.paramOffset;
    }
    /// <since>2008</since>
    internal override int ObjectTypeCode {
      get { return TypeCode; }
    }
    /// <since>2008</since>
    internal override void WriteProperties(WriteContext context) {
      // The base writes the type code first; a reader uses that code to pick the class before
      // these fields are read.
      base.WriteProperties(context);
      context.WritePoint3D(this.center);
      context.WriteVector3D(this.normal);
      context.WriteVector3D(this.referenceAxis);
      context.WriteDouble(this.radius);
      context.WriteDouble(this.startAngle);
      context.WriteDouble(this.endAngle);
      // Legacy versions have no slot for the parametric offset; writing it there would add a value
      // older readers do not expect.
      if (!ProxyVersionHelper.IsLegacyVersion(context.Version)) 
        context.WriteDouble(this.paramOffset);
    }
#endregion
#region DXF/DWG Load Implementation
    /// <since>2008</since>
    internal override void ReadProperties(ReadContext context) {
      base.ReadProperties(context);
      this.center = context.ReadPoint3D();
      this.normal = context.ReadVector3D();
      this.referenceAxis = context.ReadVector3D();
      this.radius = context.ReadDouble();
      this.startAngle = context.ReadDouble();
      this.endAngle = context.ReadDouble();
      // When reading a legacy file the offset is not present and keeps whatever value it had
      // before, which is 0 for a new instance.
      if (!ProxyVersionHelper.IsLegacyVersion(context.Version))
        this.paramOffset = context.ReadDouble();
    }
#endregion
#endregion
  }
}
