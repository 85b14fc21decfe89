namespace QUAVIRA.Cad.Model.Geometry {
  /// <summary>
  /// The AcGeLinearEnt3d class represents linear geometry.
  /// </summary>
  /// <remarks>
  /// The objects can be a line or a line segment.
  /// </remarks>
  /// <since>2008</since>
  public abstract class AcGeLinearEnt3d : AcGeCurve3d {
    protected AcGeLinearEnt3d() {
    }

#region DXF/DWG Save/Load Implementation

    /// <since>2008</since>
    public override void CopyFrom(AcGeObject from, CloneContext cloneContext) {
      base.CopyFrom(from, cloneContext);
      // Adds no state; the cast only checks that the source is a linear entity.
      AcGeLinearEnt3d that = (AcGeLinearEnt3d) from;
    }
#endregion
  }
}
