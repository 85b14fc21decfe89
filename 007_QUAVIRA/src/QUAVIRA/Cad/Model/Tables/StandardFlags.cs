namespace QUAVIRA.Cad.Model.Tables
{
	/// <summary>
	/// The standard flags of a table record (DXF group code 70).
	/// </summary>
	[System.Flags]
	public enum StandardFlags : short
	{
		/// <summary>No flag set.</summary>
		None = 0,
		/// <summary>The record depends on an external reference.</summary>
		IsExternallyDependent = 16,
		/// <summary>The external reference the record depends on has been resolved.</summary>
		IsExternallyResolved = 32,
		/// <summary>The record was referenced by an entity when the drawing was last edited.</summary>
		IsReferenced = 64,
	}
}
