using System;
using System.Collections.Generic;

namespace QUAVIRA.Cad.Model.Geometry {
  /// <summary>
  /// The AcGeCompositeCurve3d class represents three-dimensional composite curves.
  /// </summary>
  /// <remarks>
  /// A composite curve is composed of a collection of child curves.
  /// </remarks>
  /// <since>2008</since>
  public class AcGeCompositeCurve3d : AcGeCurve3d {
    /// <summary>
    /// The primitive entity type.
    /// </summary>
    internal const int TypeCode = 47;
    /// <summary>
    /// Children may be any 3D entity, including nested composite curves, since each is created from
    /// its own type code.
    /// </summary>
    private List<AcGeEntity3d> children = new List<AcGeEntity3d>();
    /// <summary>
    /// Gets the curve segments that make up this composite curve.
    /// </summary>
    /// <since>2008</since>
    public List<AcGeEntity3d> Children {
      get { return this.children; }
    }
#region DXF/DWG Save/Load implementation

#region DXF/DWG Save implementation
    /// <since>2008</since>
    internal override int ObjectTypeCode {
      get { return TypeCode; }
    }

    public override IGraphCloneable Clone(CloneContext cloneContext) {
      AcGeCompositeCurve3d clone = (AcGeCompositeCurve3d) cloneContext.GetExistingClone(this);
      if (clone == null) {
        clone = new AcGeCompositeCurve3d();
        cloneContext.RegisterClone(this, clone);
        clone.CopyFrom(this, cloneContext);
      }
      return clone;
    }

    public override void CopyFrom(AcGeObject from, CloneContext cloneContext) {
      base.CopyFrom(from, cloneContext);
      var that = (AcGeCompositeCurve3d) from;
      // Each child goes through the clone context, so a child shared with another part of the
      // graph maps to one shared clone.
      foreach(AcGeEntity3d child in that.children) 
        children.Add((AcGeEntity3d) cloneContext.Clone(child));
    }

    /// <since>2008</since>
    internal override void ReadProperties(ReadContext context) {
      base.ReadProperties(context);
      // The count comes first so the loop knows how many type-code-prefixed children follow; a
      // count of 0 leaves the list empty.
      int childCount = context.ReadInt32();
      for (int i = 0; i < childCount; i++) {
        // Each child begins with its own type code, which CreateByTypeCode turns into the right
        // subclass; an unknown code throws and stops the read.
        var child = AcGeEntity3d.CreateByTypeCode(context.ReadInt32());
        child.ReadProperties(context);
        // Children are appended, so reading into an instance that already has children keeps the
        // old ones as well.
        children.Add(child);
      }
    }
    /// <since>2008</since>
    internal override void WriteProperties(WriteContext context) {
      base.WriteProperties(context);
      context.WriteInt32(children.Count);
      // Each child's WriteProperties writes its own type code first, matching the read loop above.
      foreach (AcGeEntity3d child in children)
        child.WriteProperties(context);
    }
#endregion
#endregion
  }
}
