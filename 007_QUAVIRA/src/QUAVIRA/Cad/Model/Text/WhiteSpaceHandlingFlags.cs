using System;

namespace QUAVIRA.Cad.Model.Text
{
	/// <summary>
	/// Whether the white space at the start and the end of a text counts in its bounds; white
	/// space has no ink, so it is left out unless asked for.
	/// </summary>
	[Flags]
	public enum WhiteSpaceHandlingFlags
	{
		/// <summary>
		/// Only the ink counts.
		/// </summary>
		None = 0,
		/// <summary>
		/// The same as <see cref="None"/>: white space is ignored.
		/// </summary>
		Ignore = None,
		/// <summary>
		/// Leading white space counts: the bounds start at the text's origin.
		/// </summary>
		IncludeStart = 1,
		/// <summary>
		/// Trailing white space counts: the bounds reach the end of the text's advance.
		/// </summary>
		IncludeEnd = 2,
		/// <summary>
		/// White space at both ends counts.
		/// </summary>
		IncludeAll = IncludeStart | IncludeEnd
	}
}
