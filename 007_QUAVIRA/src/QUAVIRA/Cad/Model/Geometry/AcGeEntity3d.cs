using System;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Model.Geometry {
  /// <summary>
  /// The AcGeEntity3d class is the base class for three-dimensional geometric entities.
  /// </summary>
  /// <since>2008</since>
  public abstract class AcGeEntity3d : AcGeObject {
    /// <summary>
    /// Returns a new entity object of the correct subclass, depending on the type code.
    /// </summary>
    /// <param name="typeCode">Type code of the entity to create.</param>
    /// <returns>new entity object of the correct subclass, depending on the type code</returns>
    /// <exception cref="System.Exception">Thrown if the specific type code is not implemented.</exception>
    internal static AcGeEntity3d CreateByTypeCode(int typeCode) {
      AcGeEntity3d result = null;
      // Each case must match a subclass's TypeCode and what its ObjectTypeCode writes, or a saved
      // entity cannot be read back.
      switch (typeCode) {
      case AcGeCompositeCurve3d.TypeCode:
        result = new AcGeCompositeCurve3d();
        break;
      case AcGeEllipArc3d.TypeCode:
        result = new AcGeEllipArc3d();
        break;
      case AcGeLine3d.TypeCode:
        result = new AcGeLine3d();
        break;
      case AcGeLineSeg3d.TypeCode:
        result = new AcGeLineSeg3d();
        break;
      case AcGeCircArc3d.TypeCode:
        result = new AcGeCircArc3d();
        break;
      case 42:
        result = new AcGeNurbCurve3d();
        break;
      default:
        // Unknown codes throw instead of returning null, since the stream can't be parsed past a
        // child of unknown layout.
        throw new Exception($"{StringLookup.GetString(32065)}{typeCode}{StringLookup.GetString(32060)}");
      }
      return result;
    }
    protected AcGeEntity3d() {
    }
#region DXF/DWG Save/Load implementation

    /// <summary>
    /// Gets the type code of the entity.
    /// </summary>
    /// <since>2008</since>
    internal abstract int ObjectTypeCode { get; }
    /// <since>2008</since>
    public override void CopyFrom(AcGeObject from, CloneContext cloneContext) {
      base.CopyFrom(from, cloneContext);
      var that = (AcGeEntity3d) from;
    }
    /// <since>2008</since>
    internal virtual void ReadProperties(ReadContext context) {
    }
    /// <since>2008</since>
    internal virtual void WriteProperties(WriteContext context) {
      // Every entity writes its type code first; subclasses call the base before their own fields
      // so the code always leads.
      context.WriteInt32(ObjectTypeCode);
    }
#endregion
  }
}
