namespace QUAVIRA.Cad.Model.Objects
{
	/// <summary>
	/// Section geometry kinds.
	/// </summary>
	[System.Flags]
	public enum SectionGeometryFlags
	{
		/// <summary>None.</summary>
		None = 0,
		/// <summary>Intersection boundary.</summary>
		IntersectionBoundary = 1,
		/// <summary>Intersection fill.</summary>
		IntersectionFill = 2,
		/// <summary>Background geometry.</summary>
		BackgroundGeometry = 4,
		/// <summary>Foreground geometry.</summary>
		ForegroundGeometry = 8,
		/// <summary>Curve tangency lines.</summary>
		CurveTangencyLines = 16
	}
}
