using QUAVIRA;

namespace QUAVIRA.Cad.Model.Geometry
{
	/// <summary>
	/// A spline curve: the base of the NURBS curve (each kind gives its type code and fields).
	/// </summary>
	public abstract class AcGeSplineEnt3d : AcGeCurve3d
	{
		public override void CopyFrom(AcGeObject from, CloneContext cloneContext)
		{
			base.CopyFrom(from, cloneContext);
			// Throws InvalidCastException if from is not an AcGeSplineEnt3d.
			AcGeSplineEnt3d acGeSplineEnt3d = (AcGeSplineEnt3d)from;
		}
	}
}
