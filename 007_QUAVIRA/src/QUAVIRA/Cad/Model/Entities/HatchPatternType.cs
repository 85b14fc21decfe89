namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Hatch pattern type.
	/// </summary>
	public enum HatchPatternType
	{
		/// <summary>User defined.</summary>
		UserDefined = 0,
		/// <summary>Predefined.</summary>
		Predefined = 1,
		/// <summary>Custom.</summary>
		Custom = 2
	}
}
