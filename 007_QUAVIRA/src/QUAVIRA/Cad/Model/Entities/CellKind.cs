namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Kind of a table cell.
	/// </summary>
	public enum CellKind
	{
		/// <summary>Text.</summary>
		Text = 1,
		/// <summary>Block.</summary>
		Block = 2,
		/// <summary>Text data.</summary>
		TextData = 3,
		/// <summary>Block data.</summary>
		BlockData = 4
	}
}
