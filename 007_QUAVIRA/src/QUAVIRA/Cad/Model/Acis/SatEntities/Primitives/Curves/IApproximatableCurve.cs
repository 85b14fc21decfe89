namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Curves {
	/// <summary>
	/// A curve that adds points approximating it along a coedge to an
	/// <see cref="ApproximatedCurve"/>.
	/// </summary>
	public interface IApproximatableCurve {
		void AddToApproxmation( SatLoop loop, SatCurve curve, SatCoedge coedge, ApproximatedCurve approximation, Accuracy accuracy );
	}
}
