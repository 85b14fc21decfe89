namespace QUAVIRA.Cad.Model.Text
{
	/// <summary>
	/// How the lines of a multiline text are spaced; the values are those of the DXF and DWG files.
	/// </summary>
	public enum LineSpacingStyle : short
	{
		/// <summary>
		/// Lines are spaced by the line spacing factor, and further apart where a line holds taller
		/// characters.
		/// </summary>
		AtLeast = 1,
		/// <summary>
		/// Lines are spaced by the line spacing factor only.
		/// </summary>
		Exact = 2
	}
}
