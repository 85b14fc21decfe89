namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// State flags of a table cell.
	/// </summary>
	[System.Flags]
	public enum TableCellStateFlags
	{
		/// <summary>None.</summary>
		None = 0,
		/// <summary>Content locked.</summary>
		ContentLocked = 1,
		/// <summary>Content read only.</summary>
		ContentReadOnly = 2,
		/// <summary>Linked.</summary>
		Linked = 4,
		/// <summary>Content modified after update.</summary>
		ContentModifiedAfterUpdate = 8,
		/// <summary>Format locked.</summary>
		FormatLocked = 16,
		/// <summary>Format read only.</summary>
		FormatReadOnly = 32,
		/// <summary>Format modified after update.</summary>
		FormatModifiedAfterUpdate = 64
	}
}
