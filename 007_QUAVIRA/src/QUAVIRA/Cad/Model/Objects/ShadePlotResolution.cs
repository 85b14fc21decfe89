namespace QUAVIRA.Cad.Model.Objects
{
	/// <summary>
	/// The resolution of shaded plots (DXF group code 77).
	/// </summary>
	public enum ShadePlotResolution : ushort
	{
		/// <summary>Draft.</summary>
		Draft = 0,
		/// <summary>Preview.</summary>
		Preview = 1,
		/// <summary>Normal.</summary>
		Normal = 2,
		/// <summary>Presentation.</summary>
		Presentation = 3,
		/// <summary>Maximum.</summary>
		Maximum = 4,
		/// <summary>Custom, see the custom DPI.</summary>
		Custom = 5,
	}
}
