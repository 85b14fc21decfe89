namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Image display flags.
	/// </summary>
	[System.Flags]
	public enum ImageDisplayFlags
	{
		/// <summary>None.</summary>
		None = 0,
		/// <summary>Show image.</summary>
		ShowImage = 1,
		/// <summary>Show image when not aligned with screen.</summary>
		ShowImageWhenNotAlignedWithScreen = 2,
		/// <summary>Use clipping boundary.</summary>
		UseClippingBoundary = 4,
		/// <summary>Transparency on.</summary>
		TransparencyOn = 8
	}
}
