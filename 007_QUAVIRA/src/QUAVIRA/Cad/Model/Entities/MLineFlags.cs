namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Multiline flags.
	/// </summary>
	[System.Flags]
	public enum MLineFlags
	{
		/// <summary>None.</summary>
		None = 0,
		/// <summary>Has vertices.</summary>
		HasVertices = 1,
		/// <summary>Closed.</summary>
		Closed = 2,
		/// <summary>Suppress start caps.</summary>
		SuppressStartCaps = 4,
		/// <summary>Suppress end caps.</summary>
		SuppressEndCaps = 8
	}
}
