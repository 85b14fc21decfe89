namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Horizontal text alignment.
	/// </summary>
	public enum TextHorizontalAlignment
	{
		/// <summary>Left.</summary>
		Left = 0,
		/// <summary>Center.</summary>
		Center = 1,
		/// <summary>Right.</summary>
		Right = 2,
		/// <summary>Aligned.</summary>
		Aligned = 3,
		/// <summary>Middle.</summary>
		Middle = 4,
		/// <summary>Fit.</summary>
		Fit = 5
	}
}
