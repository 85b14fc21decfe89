namespace QUAVIRA.Cad.Model.Objects
{
	/// <summary>
	/// Content layout of a table cell style.
	/// </summary>
	[System.Flags]
	public enum TableCellContentLayoutFlags
	{
		/// <summary>None.</summary>
		None = 0,
		/// <summary>Flow.</summary>
		Flow = 1,
		/// <summary>Stacked horizontal.</summary>
		StackedHorizontal = 2,
		/// <summary>Stacked vertical.</summary>
		StackedVertical = 4
	}
}
