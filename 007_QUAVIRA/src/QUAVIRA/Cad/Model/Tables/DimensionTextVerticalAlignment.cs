namespace QUAVIRA.Cad.Model.Tables
{
	/// <summary>
	/// The vertical place of the dimension text (DIMTAD).
	/// </summary>
	public enum DimensionTextVerticalAlignment : byte
	{
		/// <summary>Centered on the dimension line.</summary>
		Centered = 0,
		/// <summary>Above the dimension line.</summary>
		Above = 1,
		/// <summary>On the side away from the defining points.</summary>
		Outside = 2,
		/// <summary>Placed by the Japanese Industrial Standards.</summary>
		JIS = 3,
		/// <summary>Below the dimension line.</summary>
		Below = 4,
	}
}
