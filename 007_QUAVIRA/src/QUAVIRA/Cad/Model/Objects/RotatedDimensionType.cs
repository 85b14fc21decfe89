namespace QUAVIRA.Cad.Model.Objects
{
	/// <summary>
	/// Rotated dimension type of a dimension association.
	/// </summary>
	public enum RotatedDimensionType
	{
		/// <summary>Parallel.</summary>
		Parallel = 0,
		/// <summary>Perpendicular.</summary>
		Perpendicular = 1
	}
}
