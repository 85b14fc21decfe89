namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// The direction in which multiline text runs (DXF group 72).
	/// </summary>
	public enum DrawingDirection : short
	{
		/// <summary>Left to right.</summary>
		LeftToRight = 1,
		/// <summary>Top to bottom.</summary>
		TopToBottom = 3,
		/// <summary>As the text style says.</summary>
		ByStyle = 5
	}
}
