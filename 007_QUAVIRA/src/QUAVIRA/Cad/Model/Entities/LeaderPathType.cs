namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Leader path type.
	/// </summary>
	public enum LeaderPathType
	{
		/// <summary>Straight line segments.</summary>
		StraightLineSegments = 0,
		/// <summary>Spline.</summary>
		Spline = 1
	}
}
