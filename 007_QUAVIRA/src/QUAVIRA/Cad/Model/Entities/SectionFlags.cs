namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Section flags.
	/// </summary>
	[System.Flags]
	public enum SectionFlags
	{
		/// <summary>None.</summary>
		None = 0,
		/// <summary>Is live section enabled.</summary>
		IsLiveSectionEnabled = 1,
		/// <summary>View direction inverted.</summary>
		ViewDirectionInverted = 2
	}
}
