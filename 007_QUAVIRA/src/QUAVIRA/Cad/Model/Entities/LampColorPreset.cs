namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Preset lamp color of a light.
	/// </summary>
	public enum LampColorPreset
	{
		/// <summary>D65 white.</summary>
		D65White = 0,
		/// <summary>Fluorescent.</summary>
		Fluorescent = 1,
		/// <summary>Cool white.</summary>
		CoolWhite = 2,
		/// <summary>White fluorescent.</summary>
		WhiteFluorescent = 3,
		/// <summary>Daylight fluorescent.</summary>
		DaylightFluorescent = 4,
		/// <summary>Incandescent.</summary>
		Incandescent = 5,
		/// <summary>Xenon.</summary>
		Xenon = 6,
		/// <summary>Halogen.</summary>
		Halogen = 7,
		/// <summary>Quartz.</summary>
		Quartz = 8,
		/// <summary>Metal halide.</summary>
		MetalHalide = 9,
		/// <summary>Mercury.</summary>
		Mercury = 10,
		/// <summary>Phosphor mercury.</summary>
		PhosphorMercury = 11,
		/// <summary>High pressure sodium.</summary>
		HighPressureSodium = 12,
		/// <summary>Low pressure sodium.</summary>
		LowPressureSodium = 13,
		/// <summary>Custom.</summary>
		Custom = 14
	}
}
