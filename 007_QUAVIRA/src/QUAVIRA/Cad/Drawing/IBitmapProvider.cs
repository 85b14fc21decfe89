namespace QUAVIRA.Cad.Drawing
{
	/// <summary>
	/// Makes a bitmap of an image at the size it is drawn at.
	/// </summary>
	public interface IBitmapProvider
	{
		/// <summary>
		/// Creates a bitmap of <paramref name="size"/> pixels, or null.
		/// </summary>
		System.Drawing.Bitmap CreateBitmap( System.Drawing.Size size );
	}
}
