namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Line spacing style of multiline text.
	/// </summary>
	public enum LineSpacingStyle
	{
		/// <summary>At least.</summary>
		AtLeast = 1,
		/// <summary>Exact.</summary>
		Exact = 2
	}
}
