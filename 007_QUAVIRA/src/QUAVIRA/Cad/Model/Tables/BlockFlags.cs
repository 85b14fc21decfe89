namespace QUAVIRA.Cad.Model.Tables
{
	/// <summary>
	/// The flags of a block (DXF group code 70 of the BLOCK entity).
	/// </summary>
	[System.Flags]
	public enum BlockFlags : short
	{
		/// <summary>No flag set.</summary>
		None = 0,
		/// <summary>An anonymous block, generated for a hatch, a dimension or a group.</summary>
		Anonymous = 1,
		/// <summary>The block holds attribute definitions that are not constant.</summary>
		HasNonConstantAttributeDefinitions = 2,
		/// <summary>The block is an external reference.</summary>
		ExternalReference = 4,
		/// <summary>The block is an overlaid external reference.</summary>
		XRefOverlay = 8,
		/// <summary>The block depends on an external reference.</summary>
		ExternallyDependent = 16,
		/// <summary>The external reference has been resolved.</summary>
		ResolvedExternalReference = 32,
		/// <summary>The block was referenced when the drawing was last edited.</summary>
		Referenced = 64,
	}
}
