namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Invisible edges of a 3D face.
	/// </summary>
	[System.Flags]
	public enum InvisibleEdgeFlags
	{
		/// <summary>None.</summary>
		None = 0,
		/// <summary>First.</summary>
		First = 1,
		/// <summary>Second.</summary>
		Second = 2,
		/// <summary>Third.</summary>
		Third = 4,
		/// <summary>Fourth.</summary>
		Fourth = 8
	}
}
