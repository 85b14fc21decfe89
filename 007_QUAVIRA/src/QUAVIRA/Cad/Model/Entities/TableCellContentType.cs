namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Type of a table cell content.
	/// </summary>
	public enum TableCellContentType
	{
		/// <summary>Unknown.</summary>
		Unknown = 0,
		/// <summary>Value.</summary>
		Value = 1,
		/// <summary>Field.</summary>
		Field = 2,
		/// <summary>Block.</summary>
		Block = 4
	}
}
