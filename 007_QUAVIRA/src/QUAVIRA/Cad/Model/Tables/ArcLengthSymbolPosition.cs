namespace QUAVIRA.Cad.Model.Tables
{
	/// <summary>
	/// Where the arc length symbol goes (DIMARCSYM).
	/// </summary>
	public enum ArcLengthSymbolPosition : short
	{
		/// <summary>Before the dimension text.</summary>
		BeforeDimensionText = 0,
		/// <summary>Above the dimension text.</summary>
		AboveDimensionText = 1,
		/// <summary>No symbol.</summary>
		None = 2,
	}
}
