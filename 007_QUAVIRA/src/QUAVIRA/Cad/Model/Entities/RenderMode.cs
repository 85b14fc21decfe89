namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Render mode of a viewport.
	/// </summary>
	public enum RenderMode : byte
	{
		/// <summary>Optimized2 d.</summary>
		Optimized2D = 0,
		/// <summary>Wireframe.</summary>
		Wireframe = 1,
		/// <summary>Hidden line.</summary>
		HiddenLine = 2,
		/// <summary>Flat shaded.</summary>
		FlatShaded = 3,
		/// <summary>Gouraud shaded.</summary>
		GouraudShaded = 4,
		/// <summary>Flat shaded with wireframe.</summary>
		FlatShadedWithWireframe = 5,
		/// <summary>Gouraud shaded with wireframe.</summary>
		GouraudShadedWithWireframe = 6
	}
}
