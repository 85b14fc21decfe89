namespace QUAVIRA.Cad.Model.Objects
{
	/// <summary>
	/// Line type of a table border.
	/// </summary>
	public enum BorderType
	{
		/// <summary>Single.</summary>
		Single = 1,
		/// <summary>Double.</summary>
		Double = 2
	}
}
