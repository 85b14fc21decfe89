namespace QUAVIRA.Cad.Model.Objects
{
	/// <summary>
	/// Cell type of a table cell style.
	/// </summary>
	public enum CellType
	{
		/// <summary>Unknown.</summary>
		Unknown = 0,
		/// <summary>Text.</summary>
		Text = 1,
		/// <summary>Block.</summary>
		Block = 2
	}
}
