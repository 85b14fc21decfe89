namespace QUAVIRA.Cad.Model.Objects
{
	/// <summary>
	/// The units of the paper (DXF group code 72).
	/// </summary>
	public enum PlotPaperUnits : ushort
	{
		/// <summary>Inches.</summary>
		Inches = 0,
		/// <summary>Millimeters.</summary>
		Millimeters = 1,
		/// <summary>Pixels.</summary>
		Pixels = 2,
	}
}
