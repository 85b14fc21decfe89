namespace QUAVIRA.Cad.Model.Tables
{
	/// <summary>
	/// How stacked tolerance values align (DIMTOLJ).
	/// </summary>
	public enum ToleranceAlignment : byte
	{
		/// <summary>Aligned at the bottom.</summary>
		Bottom = 0,
		/// <summary>Aligned in the middle.</summary>
		Middle = 1,
		/// <summary>Aligned at the top.</summary>
		Top = 2,
	}
}
