namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Multiline justification.
	/// </summary>
	public enum MLineAlignment
	{
		/// <summary>Top.</summary>
		Top = 0,
		/// <summary>Zero.</summary>
		Zero = 1,
		/// <summary>Bottom.</summary>
		Bottom = 2
	}
}
