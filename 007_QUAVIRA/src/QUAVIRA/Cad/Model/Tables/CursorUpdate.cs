namespace QUAVIRA.Cad.Model.Tables
{
	/// <summary>
	/// What the cursor sets when a dimension is placed (DIMUPT).
	/// </summary>
	public enum CursorUpdate : byte
	{
		/// <summary>The cursor places the dimension line only.</summary>
		ControlsDimensionLinePositionOnly = 0,
		/// <summary>The cursor places the text and the dimension line.</summary>
		ControlsTextAndLinePosition = 1,
	}
}
