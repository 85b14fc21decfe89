namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Flags of a spline curve.
	/// </summary>
	[System.Flags]
	public enum SplineFlags
	{
		/// <summary>None.</summary>
		None = 0,
		/// <summary>Planar.</summary>
		Planar = 1,
		/// <summary>Linear.</summary>
		Linear = 2,
		/// <summary>Rational.</summary>
		Rational = 4,
		/// <summary>Periodic.</summary>
		Periodic = 8,
		/// <summary>Closed.</summary>
		Closed = 16
	}
}
