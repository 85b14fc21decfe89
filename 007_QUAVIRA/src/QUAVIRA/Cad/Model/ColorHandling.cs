namespace QUAVIRA.Cad.Model
{
	/// <summary>
	/// How the colour of drawn paths is set: as drawn, corrected where it equals the background,
	/// or replaced by the background colour (to erase, as a wipeout does).
	/// </summary>
	public enum ColorHandling
	{
		/// <summary>The colour is used as drawn.</summary>
		None,
		/// <summary>A colour equal to the background is replaced by a contrasting one.</summary>
		CorrectForBackgroundColor,
		/// <summary>The background colour is used in place of the colour.</summary>
		UseBackgroundColor,
		/// <summary>The colour drawn is the background colour already.</summary>
		IsBackgroundColor
	}
}
