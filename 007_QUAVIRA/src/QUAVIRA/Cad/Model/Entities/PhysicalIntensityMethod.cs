namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// How the physical intensity of a light is given.
	/// </summary>
	public enum PhysicalIntensityMethod
	{
		/// <summary>Peak.</summary>
		Peak = 0,
		/// <summary>Flux.</summary>
		Flux = 1,
		/// <summary>Illuminance.</summary>
		Illuminance = 2
	}
}
