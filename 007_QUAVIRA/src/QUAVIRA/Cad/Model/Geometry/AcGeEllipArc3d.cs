using System;
using QUAVIRA.Cad.Model.Objects.Associations;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Geometry {
  /// <summary>
  /// The AcGeEllipArc3d class represents three-dimensional elliptical arc geometry.
  /// </summary>
  /// <remarks>
  /// <para>
  ///  An elliptic arc is a section of an ellipse between two specified points.
  /// </para>
  /// </remarks>
  /// <since>2008</since>
  public class AcGeEllipArc3d : AcGeCurve3d {
    /// <summary>
    /// The primitive entity type.
    /// </summary>
    internal const int TypeCode = 17;
    /// <summary>
    /// Same fixed field order as the writer; both methods must change together.
    /// </summary>
    private Point3D center;
    private Vector3D majorAxisDirection;
    /// <summary>
    /// The minor axis direction is stored on its own rather than derived from the major axis, so
    /// both are written and read.
    /// </summary>
    private Vector3D minorAxisDirection;
    private double semiMajorAxisLength;
    private double semiMinorAxisLength;
    private double startParameter;
    private double endParameter;
    private double paramOffset;
    /// <summary>
    /// Gets or sets the center of the ellipse.
    /// </summary>
    /// <since>2008</since>
    public Point3D Center {
      get { return this.center; }
      set { this.center = value; }
    }
    /// <summary>
    /// Gets or sets the major axis direction.
    /// </summary>
    /// <since>2008</since>
    public Vector3D MajorAxisDirection {
      get { return this.majorAxisDirection; }
      set { this.majorAxisDirection = value; }
    }
    /// <summary>
    /// Gets or sets the minor axis direction.
    /// </summary>
    /// <since>2008</since>
    public Vector3D MinorAxisDirection {
      get { return this.minorAxisDirection; }
      set { this.minorAxisDirection = value; }
    }
    /// <summary>
    /// Gets or sets the semi-major axis.
    /// </summary>
    /// <since>2008</since>
    public double SemiMajorAxisLength {
      get { return this.semiMajorAxisLength; }
      set { this.semiMajorAxisLength = value; }
    }
    /// <summary>
    /// Gets or sets the semi-minor axis.
    /// </summary>
    /// <since>2008</since>
    public double SemiMinorAxisLength {
      get { return this.semiMinorAxisLength; }
      set { this.semiMinorAxisLength = value; }
    }
    /// <summary>
    /// Gets or sets the start parameter.
    /// </summary>
    /// <since>2008</since>
    public double StartParameter {
      get { return this.startParameter; }
      set { this.startParameter = value; }
    }
    /// <summary>
    /// Gets or sets the end parameter.
    /// </summary>
    /// <since>2008</since>
    public double EndParameter {
      get { return this.endParameter; }
      set { this.endParameter = value; }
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

    /// <since>2008</since>
    public override IGraphCloneable Clone(CloneContext cloneContext) {
      // An existing clone in the context is reused so a shared arc stays shared in the copy.
      AcGeEllipArc3d clone = (AcGeEllipArc3d) cloneContext.GetExistingClone(this);
      if (clone == null) {
        clone = new AcGeEllipArc3d();
        // Registered before copying so any path back to this arc finds this clone.
        cloneContext.RegisterClone(this, clone);
        clone.CopyFrom(this, cloneContext);
      }
      return clone;
    }

    /// <since>2008</since>
    public override void CopyFrom(AcGeObject from, CloneContext cloneContext) {
      base.CopyFrom(from, cloneContext);
      AcGeEllipArc3d that = (AcGeEllipArc3d) from;
      this.center = that.center;
      this.majorAxisDirection = that.majorAxisDirection;
      this.minorAxisDirection = that.minorAxisDirection;
      this.semiMajorAxisLength = that.semiMajorAxisLength;
      this.semiMinorAxisLength = that.semiMinorAxisLength;
      this.startParameter = that.startParameter;
      this.endParameter = that.endParameter;
      this.paramOffset = that.paramOffset;
    }
    /// <since>2008</since>
    internal override int ObjectTypeCode {
      get { return TypeCode; }
    }
    /// <since>2008</since>
    internal override void ReadProperties(ReadContext context) {
      base.ReadProperties(context);
      this.center = context.ReadPoint3D();
      this.majorAxisDirection = context.ReadVector3D();
      this.minorAxisDirection = context.ReadVector3D();
      this.semiMajorAxisLength = context.ReadDouble();
      this.semiMinorAxisLength = context.ReadDouble();
      this.startParameter = context.ReadDouble();
      this.endParameter = context.ReadDouble();
      // Legacy files carry no parametric offset, so on those files the field keeps its earlier
      // value.
      if (!ProxyVersionHelper.IsLegacyVersion(context.Version))
        this.paramOffset = context.ReadDouble();
    }
    /// <since>2008</since>
    internal override void WriteProperties(WriteContext context) {
      base.WriteProperties(context);
      context.WritePoint3D(this.center);
      context.WriteVector3D(this.majorAxisDirection);
      context.WriteVector3D(this.minorAxisDirection);
      context.WriteDouble(this.semiMajorAxisLength);
      context.WriteDouble(this.semiMinorAxisLength);
      context.WriteDouble(this.startParameter);
      context.WriteDouble(this.endParameter);
      // Must match the read-side check exactly, or the field counts on the two sides disagree.
      if (!ProxyVersionHelper.IsLegacyVersion(context.Version))
        context.WriteDouble(this.paramOffset);
    }
#endregion
  }
}
