namespace QUAVIRA.Cad.Model.Tables
{
	/// <summary>
	/// The view mode of a view or viewport (VIEWMODE, DXF group code 71).
	/// </summary>
	[System.Flags]
	public enum ViewMode : short
	{
		/// <summary>No flag set.</summary>
		None = 0,
		/// <summary>Perspective view.</summary>
		PerspectiveMode = 1,
		/// <summary>Front clipping on.</summary>
		FrontClipping = 2,
		/// <summary>Back clipping on.</summary>
		BackClipping = 4,
		/// <summary>The coordinate system follows the view.</summary>
		UcsFollow = 8,
		/// <summary>The front clipping plane is not at the eye.</summary>
		FrontClipNotAtEye = 16,
	}
}
