namespace QUAVIRA.Cad.Model
{
	/// <summary>
	/// How a view or viewport is rendered (DXF group code 281).
	/// </summary>
	public enum RenderMode : byte
	{
		/// <summary>Classic 2D display.</summary>
		Optimized2D = 0,
		/// <summary>Wireframe.</summary>
		Wireframe = 1,
		/// <summary>Hidden lines removed.</summary>
		HiddenLine = 2,
		/// <summary>Flat shaded.</summary>
		FlatShaded = 3,
		/// <summary>Gouraud shaded.</summary>
		GouraudShaded = 4,
		/// <summary>Flat shaded with wireframe.</summary>
		FlatShadedWithWireframe = 5,
		/// <summary>Gouraud shaded with wireframe.</summary>
		GouraudShadedWithWireframe = 6,
	}
}
