namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Spline fit type of a polyline or mesh.
	/// </summary>
	public enum SplineType
	{
		/// <summary>None.</summary>
		None = 0,
		/// <summary>Quadratic b spline.</summary>
		QuadraticBSpline = 5,
		/// <summary>Cubic b spline.</summary>
		CubicBSpline = 6,
		/// <summary>Bezier.</summary>
		Bezier = 8
	}
}
