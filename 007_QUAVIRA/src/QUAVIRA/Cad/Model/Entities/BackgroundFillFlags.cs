namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Background fill of multiline text.
	/// </summary>
	[System.Flags]
	public enum BackgroundFillFlags
	{
		/// <summary>None.</summary>
		None = 0,
		/// <summary>Use background fill color.</summary>
		UseBackgroundFillColor = 1,
		/// <summary>Use drawing window color.</summary>
		UseDrawingWindowColor = 2,
		/// <summary>Text frame.</summary>
		TextFrame = 16
	}
}
