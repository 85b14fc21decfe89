namespace QUAVIRA.Cad.Drawing
{
	/// <summary>
	/// What a selection pass does with the entities it hits.
	/// </summary>
	public enum SelectionUpdateOperation
	{
		/// <summary>The selection becomes the entities hit.</summary>
		SetSelection,
		/// <summary>The entities hit are added to the selection.</summary>
		Add,
		/// <summary>The entities hit change their selection state.</summary>
		Toggle
	}
}
