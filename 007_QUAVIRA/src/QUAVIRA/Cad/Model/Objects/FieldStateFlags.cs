namespace QUAVIRA.Cad.Model.Objects
{
	/// <summary>
	/// The state of a field (DXF group code 94 of a field).
	/// </summary>
	[System.Flags]
	public enum FieldStateFlags
	{
		/// <summary>Unknown.</summary>
		Unknown = 0,
		/// <summary>The field is initialized.</summary>
		Initialized = 1,
		/// <summary>The field code is compiled.</summary>
		Compiled = 2,
		/// <summary>The field code is modified.</summary>
		Modified = 4,
		/// <summary>The field is evaluated.</summary>
		Evaluated = 8,
		/// <summary>The field has a cached value.</summary>
		HasCache = 16,
		/// <summary>The field has a formatted string.</summary>
		HasFormattedString = 32,
	}
}
