using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Model.Geometry {
  /// <summary>
  /// The AcGeCurve3d class represents three-dimensional curve geometry.
  /// </summary>
  public abstract class AcGeCurve3d : AcGeEntity3d {
    protected AcGeCurve3d() {
    }
#region DXF/DWG Save/Load Implementation

    /// <since>2008</since>
    public override void CopyFrom(AcGeObject from, CloneContext cloneContext) {
      base.CopyFrom(from, cloneContext);
      // No state at this level; the cast only fails early if a different kind of object is passed
      // in.
      AcGeCurve3d that = (AcGeCurve3d) from;
    }
#endregion
  }
}
