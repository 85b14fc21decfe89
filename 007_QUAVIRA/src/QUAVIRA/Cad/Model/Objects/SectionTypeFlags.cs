namespace QUAVIRA.Cad.Model.Objects
{
	/// <summary>
	/// Section types of section settings.
	/// </summary>
	[System.Flags]
	public enum SectionTypeFlags
	{
		/// <summary>None.</summary>
		None = 0,
		/// <summary>Live section.</summary>
		LiveSection = 1,
		/// <summary>Section2 d.</summary>
		Section2D = 2,
		/// <summary>Section3 d.</summary>
		Section3D = 4
	}
}
