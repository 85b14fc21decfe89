namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Vertex flags (DXF group 70 of a vertex).
	/// </summary>
	[System.Flags]
	public enum VertexFlags
	{
		/// <summary>None.</summary>
		None = 0,
		/// <summary>Extra vertex created by curve fitting.</summary>
		ExtraVertexCreatedByCurveFitting = 1,
		/// <summary>Curve fit tangent defined.</summary>
		CurveFitTangentDefined = 2,
		/// <summary>Spline vertex created.</summary>
		SplineVertexCreated = 8,
		/// <summary>Spline vertex.</summary>
		SplineVertex = 8,
		/// <summary>Spline fit vertex.</summary>
		SplineFitVertex = 8,
		/// <summary>Spline frame control point.</summary>
		SplineFrameControlPoint = 16,
		/// <summary>Spline control point.</summary>
		SplineControlPoint = 16,
		/// <summary>Polyline3 d vertex.</summary>
		Polyline3DVertex = 32,
		/// <summary>Polygon3 d mesh vertex.</summary>
		Polygon3DMeshVertex = 64,
		/// <summary>Polygon mesh vertex.</summary>
		PolygonMeshVertex = 64,
		/// <summary>Polyface mesh vertex.</summary>
		PolyfaceMeshVertex = 128
	}
}
