namespace QUAVIRA.Cad.Model.Objects
{
	/// <summary>
	/// The part of the drawing that is plotted (DXF group code 74).
	/// </summary>
	public enum PlotArea : ushort
	{
		/// <summary>What was last shown on screen.</summary>
		LastScreenDisplay = 0,
		/// <summary>The extents of the drawing.</summary>
		DrawingExtents = 1,
		/// <summary>The limits of the drawing.</summary>
		DrawingLimits = 2,
		/// <summary>A named view.</summary>
		View = 3,
		/// <summary>A window.</summary>
		Window = 4,
		/// <summary>The paper of the layout.</summary>
		LayoutInformation = 5,
	}
}
