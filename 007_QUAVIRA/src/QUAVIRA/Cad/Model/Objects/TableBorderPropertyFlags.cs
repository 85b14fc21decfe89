namespace QUAVIRA.Cad.Model.Objects
{
	/// <summary>
	/// Border properties that are overridden.
	/// </summary>
	[System.Flags]
	public enum TableBorderPropertyFlags
	{
		/// <summary>None.</summary>
		None = 0,
		/// <summary>Border type.</summary>
		BorderType = 1,
		/// <summary>Line weight.</summary>
		LineWeight = 2,
		/// <summary>Line type.</summary>
		LineType = 4,
		/// <summary>Color.</summary>
		Color = 8,
		/// <summary>Visibility.</summary>
		Visibility = 16,
		/// <summary>Double line spacing.</summary>
		DoubleLineSpacing = 32
	}
}
