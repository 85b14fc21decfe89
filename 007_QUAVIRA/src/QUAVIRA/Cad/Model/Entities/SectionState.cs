namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// State of a section plane.
	/// </summary>
	public enum SectionState
	{
		/// <summary>Plane.</summary>
		Plane = 1,
		/// <summary>Boundary.</summary>
		Boundary = 2,
		/// <summary>Volume.</summary>
		Volume = 4
	}
}
