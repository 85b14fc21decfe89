namespace QUAVIRA.Cad.Model.Tables
{
	/// <summary>
	/// What happens when the dimension text is moved (DIMTMOVE).
	/// </summary>
	public enum TextMovement : short
	{
		/// <summary>The dimension line moves with the text.</summary>
		MoveDimensionLineWithText = 0,
		/// <summary>A leader is added when the text moves.</summary>
		AddLeaderWhenTextMoved = 1,
		/// <summary>The text moves freely, without a leader.</summary>
		MoveTextFreely = 2,
	}
}
