namespace QUAVIRA.Cad.Model
{
	/// <summary>
	/// How text is mirrored (DXF group code 71 of texts and text styles).
	/// </summary>
	[System.Flags]
	public enum TextGenerationFlags : short
	{
		/// <summary>Not mirrored.</summary>
		None = 0,
		/// <summary>Mirrored in X (backward).</summary>
		MirroredInX = 2,
		/// <summary>Mirrored in Y (upside down).</summary>
		MirroredInY = 4,
	}
}
