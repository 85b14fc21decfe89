namespace QUAVIRA.Cad.Model.Text
{
	/// <summary>
	/// What the bounds of laid-out text take in.
	/// </summary>
	public enum BoundsMode
	{
		/// <summary>
		/// The ink of the glyphs only.
		/// </summary>
		Tight,
		/// <summary>
		/// The ink, stretched to the full text height of each line.
		/// </summary>
		Medium,
		/// <summary>
		/// The whole layout box: full line heights and the white space at both ends of each line.
		/// </summary>
		Bounds
	}
}
