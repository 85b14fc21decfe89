using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using QUAVIRA.Drawing;

namespace QUAVIRA.Cad.Drawing
{
	/// <summary>
	/// The pixels of a raster image held in a GDI+ bitmap; between <see cref="LockBits"/> and
	/// <see cref="UnlockBits"/> they are set one by one with <see cref="SetArgb"/>.
	/// </summary>
	internal class GdiBitmap : IBitmap
	{
		private readonly Bitmap bitmap_;
		private BitmapData data_;

		public GdiBitmap( Bitmap bitmap )
		{
			bitmap_ = bitmap;
		}

		public int Width
		{
			get { return bitmap_.Width; }
		}

		public int Height
		{
			get { return bitmap_.Height; }
		}

		public Image Image
		{
			get { return bitmap_; }
		}

		/// <summary>
		/// Opens the pixels for writing, as 32-bit ARGB.
		/// </summary>
		public void LockBits()
		{
			data_ = bitmap_.LockBits( new Rectangle( 0, 0, bitmap_.Width, bitmap_.Height ), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb );
		}

		/// <summary>
		/// Sets the pixel at column <paramref name="x"/> and row <paramref name="y"/>; the bits must be locked.
		/// </summary>
		public void SetArgb( int x, int y, ArgbColor color )
		{
			Marshal.WriteInt32( data_.Scan0, y * data_.Stride + 4 * x, color.Argb );
		}

		public void UnlockBits()
		{
			bitmap_.UnlockBits( data_ );
			data_ = null;
		}
	}
}
