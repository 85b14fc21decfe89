namespace QUAVIRA.Cad.Drawing
{
	/// <summary>
	/// The pixels of a raster image.
	/// </summary>
	public interface IBitmap
	{
		/// <summary>
		/// The width in pixels.
		/// </summary>
		int Width { get; }

		/// <summary>
		/// The height in pixels.
		/// </summary>
		int Height { get; }

		/// <summary>
		/// The image to draw.
		/// </summary>
		System.Drawing.Image Image { get; }
	}
}
