namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Type of a light.
	/// </summary>
	public enum LightType
	{
		/// <summary>Distant.</summary>
		Distant = 1,
		/// <summary>Point.</summary>
		Point = 2,
		/// <summary>Spot.</summary>
		Spot = 3
	}
}
