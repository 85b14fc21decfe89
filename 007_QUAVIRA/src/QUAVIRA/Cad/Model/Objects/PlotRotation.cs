namespace QUAVIRA.Cad.Model.Objects
{
	/// <summary>
	/// The rotation of the plot on the paper (DXF group code 73).
	/// </summary>
	public enum PlotRotation : ushort
	{
		/// <summary>Not rotated.</summary>
		None = 0,
		/// <summary>Rotated 90 degrees counterclockwise.</summary>
		QuarterCounterClockwise = 1,
		/// <summary>Rotated 180 degrees.</summary>
		Half = 2,
		/// <summary>Rotated 90 degrees clockwise.</summary>
		QuarterClockwise = 3,
	}
}
