namespace QUAVIRA.Cad.Model.Tables
{
	/// <summary>
	/// The reading direction of the dimension text (DIMTXTDIRECTION).
	/// </summary>
	public enum TextDirection : byte
	{
		/// <summary>Left to right.</summary>
		LeftToRight = 0,
		/// <summary>Right to left.</summary>
		RightToLeft = 1,
	}
}
