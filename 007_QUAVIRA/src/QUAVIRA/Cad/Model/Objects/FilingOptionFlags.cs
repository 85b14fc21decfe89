namespace QUAVIRA.Cad.Model.Objects
{
	/// <summary>
	/// How a field is filed (DXF group code 92 of a field).
	/// </summary>
	[System.Flags]
	public enum FilingOptionFlags
	{
		/// <summary>The result is filed.</summary>
		None = 0,
		/// <summary>The result is not filed.</summary>
		SkipFilingResult = 1,
	}
}
