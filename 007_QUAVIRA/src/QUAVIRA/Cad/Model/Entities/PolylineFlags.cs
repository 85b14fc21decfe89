namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Polyline flags (DXF group 70 of a polyline).
	/// </summary>
	[System.Flags]
	public enum PolylineFlags
	{
		/// <summary>None.</summary>
		None = 0,
		/// <summary>Closed.</summary>
		Closed = 1,
		/// <summary>Has curve fit vertices.</summary>
		HasCurveFitVertices = 2,
		/// <summary>Has spline fit vertices.</summary>
		HasSplineFitVertices = 4,
		/// <summary>Is3 d polyline.</summary>
		Is3DPolyline = 8,
		/// <summary>Is3 d polygon mesh.</summary>
		Is3DPolygonMesh = 16,
		/// <summary>Polygon mesh closed in n direction.</summary>
		PolygonMeshClosedInNDirection = 32,
		/// <summary>Is polyface mesh.</summary>
		IsPolyfaceMesh = 64,
		/// <summary>Plinegen.</summary>
		Plinegen = 128
	}
}
