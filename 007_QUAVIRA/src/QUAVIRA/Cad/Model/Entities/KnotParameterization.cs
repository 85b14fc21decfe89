namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Knot parameterization of a spline fit.
	/// </summary>
	public enum KnotParameterization
	{
		/// <summary>Chord.</summary>
		Chord = 0,
		/// <summary>Square root.</summary>
		SquareRoot = 1,
		/// <summary>Uniform.</summary>
		Uniform = 2,
		/// <summary>Custom.</summary>
		Custom = 15
	}
}
