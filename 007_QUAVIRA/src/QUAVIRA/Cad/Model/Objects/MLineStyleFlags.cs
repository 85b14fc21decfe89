namespace QUAVIRA.Cad.Model.Objects
{
	/// <summary>
	/// The flags of a multiline style (DXF group code 70).
	/// </summary>
	[System.Flags]
	public enum MLineStyleFlags : short
	{
		/// <summary>None.</summary>
		None = 0,
		/// <summary>The multiline is filled.</summary>
		FillOn = 1,
		/// <summary>The miters at the vertices are displayed.</summary>
		DisplayMiters = 2,
		/// <summary>The start has a square (line) cap.</summary>
		StartSquareEndCap = 16,
		/// <summary>The start has inner arcs.</summary>
		StartInnerArcsCap = 32,
		/// <summary>The start has a round (outer arcs) cap.</summary>
		StartRoundCap = 64,
		/// <summary>The end has a square (line) cap.</summary>
		EndSquareCap = 256,
		/// <summary>The end has inner arcs.</summary>
		EndInnerArcs = 512,
		/// <summary>The end has a round (outer arcs) cap.</summary>
		EndRoundCap = 1024,
	}
}
