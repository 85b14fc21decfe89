namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Dimension type (DXF group 70, lower bits).
	/// </summary>
	public enum DimensionType
	{
		/// <summary>Linear.</summary>
		Linear = 0,
		/// <summary>Aligned.</summary>
		Aligned = 1,
		/// <summary>Angular2 line.</summary>
		Angular2Line = 2,
		/// <summary>Diameter.</summary>
		Diameter = 3,
		/// <summary>Radius.</summary>
		Radius = 4,
		/// <summary>Angular3 point.</summary>
		Angular3Point = 5,
		/// <summary>Ordinate.</summary>
		Ordinate = 6,
		/// <summary>Unknown.</summary>
		Unknown = 7
	}
}
