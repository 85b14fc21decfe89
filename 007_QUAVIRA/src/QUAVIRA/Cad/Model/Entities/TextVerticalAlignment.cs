namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Vertical text alignment.
	/// </summary>
	public enum TextVerticalAlignment
	{
		/// <summary>Baseline.</summary>
		Baseline = 0,
		/// <summary>Bottom.</summary>
		Bottom = 1,
		/// <summary>Middle.</summary>
		Middle = 2,
		/// <summary>Top.</summary>
		Top = 3
	}
}
