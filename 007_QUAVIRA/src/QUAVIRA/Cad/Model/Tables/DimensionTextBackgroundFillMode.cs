namespace QUAVIRA.Cad.Model.Tables
{
	/// <summary>
	/// The background of the dimension text (DIMTFILL).
	/// </summary>
	public enum DimensionTextBackgroundFillMode : short
	{
		/// <summary>No background.</summary>
		None = 0,
		/// <summary>The drawing's background colour.</summary>
		DrawingBackgroundColor = 1,
		/// <summary>The dimension text background colour (DIMTFILLCLR).</summary>
		DimensionTextBackgroundColor = 2,
	}
}
