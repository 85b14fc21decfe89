namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Text generation flags.
	/// </summary>
	[System.Flags]
	public enum TextGenerationFlags
	{
		/// <summary>None.</summary>
		None = 0,
		/// <summary>Mirror x.</summary>
		MirrorX = 2,
		/// <summary>Mirror y.</summary>
		MirrorY = 4
	}
}
