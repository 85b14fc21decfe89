namespace QUAVIRA.Cad.Model.Tables
{
	/// <summary>
	/// The format of alternate units (DIMALTU).
	/// </summary>
	public enum AlternateUnitFormat : short
	{
		/// <summary>Scientific.</summary>
		Scientific = 1,
		/// <summary>Decimal.</summary>
		Decimal = 2,
		/// <summary>Engineering.</summary>
		Engineering = 3,
		/// <summary>Architectural, stacked.</summary>
		ArchitecturalStacked = 4,
		/// <summary>Fractional, stacked.</summary>
		FractionalStacked = 5,
		/// <summary>Architectural.</summary>
		Architectural = 6,
		/// <summary>Fractional.</summary>
		Fractional = 7,
		/// <summary>The operating system's number format.</summary>
		WindowsDesktop = 8,
	}
}
