namespace QUAVIRA.Cad.Model.Acis {
	/// <summary>
	/// A parameter interval whose ends may be infinite.
	/// </summary>
	public interface IInterval {
		double Start { get; }

		double End { get; }

		bool IsUnbound { get; }

		bool HasUnboundStart { get; }

		bool HasUnboundEnd { get; }
	}
}
