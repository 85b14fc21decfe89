namespace QUAVIRA.Cad.Model.Objects
{
	/// <summary>
	/// Section generation options.
	/// </summary>
	[System.Flags]
	public enum SectionGenerationFlags
	{
		/// <summary>None.</summary>
		None = 0,
		/// <summary>Source all objects.</summary>
		SourceAllObjects = 1,
		/// <summary>Source selected objects.</summary>
		SourceSelectedObjects = 2,
		/// <summary>Destination new block.</summary>
		DestinationNewBlock = 16,
		/// <summary>Destination replace block.</summary>
		DestinationReplaceBlock = 32,
		/// <summary>Destination file.</summary>
		DestinationFile = 64
	}
}
