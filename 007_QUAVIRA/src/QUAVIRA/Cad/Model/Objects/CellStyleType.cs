namespace QUAVIRA.Cad.Model.Objects
{
	/// <summary>
	/// What a table cell style applies to.
	/// </summary>
	public enum CellStyleType
	{
		/// <summary>Unknown.</summary>
		Unknown = 0,
		/// <summary>Cell.</summary>
		Cell = 1,
		/// <summary>Row.</summary>
		Row = 2,
		/// <summary>Column.</summary>
		Column = 3,
		/// <summary>Formatted table data.</summary>
		FormattedTableData = 4,
		/// <summary>Table.</summary>
		Table = 5
	}
}
