namespace QUAVIRA.Cad.Model.Objects
{
	/// <summary>
	/// The unit of the pixel size of an image definition (DXF group code 281).
	/// </summary>
	public enum ResolutionUnits : byte
	{
		/// <summary>No unit.</summary>
		None = 0,
		/// <summary>Centimeters.</summary>
		Centimeters = 2,
		/// <summary>Inches.</summary>
		Inches = 5,
	}
}
