namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Underlay reference flags.
	/// </summary>
	[System.Flags]
	public enum UnderlayFlags
	{
		/// <summary>None.</summary>
		None = 0,
		/// <summary>Clipping on.</summary>
		ClippingOn = 1,
		/// <summary>Underlay.</summary>
		Underlay = 2,
		/// <summary>Monochrome.</summary>
		Monochrome = 4,
		/// <summary>Adjust for background.</summary>
		AdjustForBackground = 8,
		/// <summary>Clip inverted.</summary>
		ClipInverted = 16,
		/// <summary>Default.</summary>
		Default = 2
	}
}
