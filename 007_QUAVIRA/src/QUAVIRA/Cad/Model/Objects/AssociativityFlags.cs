namespace QUAVIRA.Cad.Model.Objects
{
	/// <summary>
	/// Which points of a dimension are associated with geometry.
	/// </summary>
	[System.Flags]
	public enum AssociativityFlags
	{
		/// <summary>None.</summary>
		None = 0,
		/// <summary>First point reference.</summary>
		FirstPointReference = 1,
		/// <summary>Second point reference.</summary>
		SecondPointReference = 2,
		/// <summary>Third point reference.</summary>
		ThirdPointReference = 4,
		/// <summary>Fourth point reference.</summary>
		FourthPointReference = 8
	}
}
