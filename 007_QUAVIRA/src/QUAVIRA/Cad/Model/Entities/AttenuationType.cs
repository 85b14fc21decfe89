namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Attenuation of a light.
	/// </summary>
	public enum AttenuationType
	{
		/// <summary>None.</summary>
		None = 0,
		/// <summary>Inverse linear.</summary>
		InverseLinear = 1,
		/// <summary>Inverse square.</summary>
		InverseSquare = 2
	}
}
