namespace QUAVIRA.Cad.Model.Tables
{
	/// <summary>
	/// The flags of a view (DXF group code 70 of VIEW).
	/// </summary>
	[System.Flags]
	public enum ViewFlags : ushort
	{
		/// <summary>No flag set.</summary>
		None = 0,
		/// <summary>The view is a paper space view.</summary>
		PaperSpace = 1,
		/// <summary>The view depends on an external reference.</summary>
		IsExternallyDependent = 16,
		/// <summary>The external reference is resolved.</summary>
		IsExternallyResolved = 32,
		/// <summary>The view was referenced when the drawing was last edited.</summary>
		IsReferenced = 64,
	}
}
