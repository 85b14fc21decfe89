namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Things in a table cell.
	/// </summary>
	internal enum TableCellType2005 : short
	{
		/// <summary>
		/// Zero is the default, so unset values read as Unknown.
		/// </summary>
		Unknown = 0,
		Text = 1,
		Block = 2,
		MultipleContent = 3
	}
}
