namespace QUAVIRA.Cad.Model.Objects
{
	/// <summary>
	/// The options of a layout (DXF group code 70 of LAYOUT).
	/// </summary>
	[System.Flags]
	public enum LayoutOptions : short
	{
		/// <summary>No flag set.</summary>
		None = 0,
		/// <summary>Line types are scaled in paper space.</summary>
		PaperSpaceLinetypeScaling = 1,
		/// <summary>Limits are checked.</summary>
		LimitsChecking = 2,
	}
}
