namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Hatch island detection style.
	/// </summary>
	public enum HatchStyle
	{
		/// <summary>Odd.</summary>
		Odd = 0,
		/// <summary>Outermost.</summary>
		Outermost = 1,
		/// <summary>Entire.</summary>
		Entire = 2
	}
}
