namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Edges of a table cell.
	/// </summary>
	[System.Flags]
	public enum TableCellEdgeFlags
	{
		/// <summary>None.</summary>
		None = 0,
		/// <summary>Top.</summary>
		Top = 1,
		/// <summary>Right.</summary>
		Right = 2,
		/// <summary>Bottom.</summary>
		Bottom = 4,
		/// <summary>Left.</summary>
		Left = 8,
		/// <summary>Inside vertical.</summary>
		InsideVertical = 16,
		/// <summary>Inside horizontal.</summary>
		InsideHorizontal = 32
	}
}
