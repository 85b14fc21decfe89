using QUAVIRA;

namespace QUAVIRA.Cad.Model.Geometry
{
	public class AcGeSplineEnt3d : AcGeCurve3d
	{
		public override IGraphCloneable Clone(CloneContext cloneContext)
		{
			AcGeSplineEnt3d acGeSplineEnt3d = (AcGeSplineEnt3d)cloneContext.GetExistingClone(this);
			if (acGeSplineEnt3d == null)
			{
				acGeSplineEnt3d = new AcGeSplineEnt3d();
				// Registered before copying so repeated references during the copy resolve to this
				// same clone.
				cloneContext.RegisterClone(this, acGeSplineEnt3d);
				acGeSplineEnt3d.CopyFrom(this, cloneContext);
			}
			return acGeSplineEnt3d;
		}

		public override void CopyFrom(AcGeObject from, CloneContext cloneContext)
		{
			base.CopyFrom(from, cloneContext);
			// Throws InvalidCastException if from is not an AcGeSplineEnt3d.
			AcGeSplineEnt3d acGeSplineEnt3d = (AcGeSplineEnt3d)from;
		}
	}
}
