/*
 * Converts a 24-bit RGB bitmap into an 8-bit indexed bitmap. Both bitmaps are locked, the source
 * rows are copied into a packed byte array, and each pixel is mapped to the index of the nearest
 * entry in the result's palette. The indices are then written row by row into the result.
 * Nearest-entry lookups are cached by packed color for the life of the instance, so a color seen
 * in any earlier call is not searched again.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace QUAVIRA.Cad.IO.Dwg
{
	using Math = System.Math;
	public class BitmapConvertor
	{
		private Hashtable colorCache;

		public Bitmap ConvertTo8bppFormat(Bitmap bmpSource)
		{
			int width = bmpSource.Width;
			int height = bmpSource.Height;
			Bitmap result = null;
			System.Drawing.Imaging.BitmapData bitmapData = null;
			System.Drawing.Imaging.BitmapData bitmapData2 = null;
			try
			{
				result = new Bitmap(width, height, PixelFormat.Format8bppIndexed);
				bitmapData = result.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, result.PixelFormat);
				bitmapData2 = bmpSource.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, bmpSource.PixelFormat);
				// Only Format24bppRgb is accepted, and any other source format throws before pixel
				// data is read.
				int numberPixelBytes = this.GetBytesPerPixel(bitmapData2.PixelFormat);
				byte[] array = new byte[width * height * numberPixelBytes];
				byte[] array2 = new byte[width * height];
				this.CopyFromBitmap(bitmapData2, array, numberPixelBytes, width, height);
				this.MapToPalette(array, array2, numberPixelBytes, result.Palette);
				this.CopyToBitmap(bitmapData, array2, width, height);
				return result;
			}
			finally
			{
				// This runs after the return value is taken, so the caller receives the result
				// already unlocked.
				if (result != null)
				{
					result.UnlockBits(bitmapData);
				}
				if (bmpSource != null)
				{
					bmpSource.UnlockBits(bitmapData2);
				}
			}
		}

		private void MapToPalette(byte[] source, byte[] indices, int pixelBytes, ColorPalette palette)
		{
			int num = indices.Length;
			byte[] array = new byte[pixelBytes];
			int num2 = palette.Entries.Length;
			int num3 = 256;
			int num4 = 65536;
			int key = 0;
			for (int i = 0; i < num; i++)
			{
				Array.Copy(source, i * pixelBytes, array, 0, pixelBytes);
				// Packs the three bytes into one key with the first byte lowest. For example,
				// bytes 10, 20, 30 give 10 + 20*256 + 30*65536 = 1971210.
				key = (int)array[0] + (int)array[1] * num3 + (int)array[2] * num4;
				if (!this.colorCache.ContainsKey(key))
				{
					indices[i] = this.FindNearestColor(palette, array, num2);
					this.colorCache.Add(key, indices[i]);
				}
				else
				{
					indices[i] = (byte)this.colorCache[key];
				}
			}
		}

		private int GetBytesPerPixel(PixelFormat pixelFormat)
		{
			if (pixelFormat == PixelFormat.Format24bppRgb)
			{
				return 3;
			}
			throw new ApplicationException(global::StringLookup.GetString(75164));
		}

		private void CopyFromBitmap(System.Drawing.Imaging.BitmapData data, byte[] destination, int pixelBytes, int width, int height)
		{
			IntPtr scan0 = data.Scan0;
			for (int i = 0; i < height; i++)
			{
				// A row's stride can be larger than width*3 because of padding, so each row is
				// copied on its own into a tightly packed buffer. For example, width 5 gives 15
				// bytes per row against a stride of 16.
				Marshal.Copy(IntPtr.Add(scan0, i * data.Stride), destination, i * width * pixelBytes, width * pixelBytes);
			}
		}

		private void CopyToBitmap(System.Drawing.Imaging.BitmapData data, byte[] source, int width, int height)
		{
			IntPtr scan0 = data.Scan0;
			for (int i = 0; i < height; i++)
			{
				IntPtr destination = IntPtr.Add(scan0, i * data.Stride);
				Marshal.Copy(source, i * width, destination, width);
			}
		}

		private byte FindNearestColor(ColorPalette palette, byte[] pixel, int paletteSize)
		{
			byte b = 255;
			byte result = 0;
			if (pixel.Length == 3)
			{
				for (int i = 0; i < paletteSize - 1; i++)
				{
					// Only a strictly smaller distance replaces the best so far, so ties go to the
					// lower index. If every distance is 255, the result stays 0.
					byte b2 = ColorDistance(pixel, palette.Entries[i]);
					if (b2 < b)
					{
						b = b2;
						result = (byte)i;
					}
				}
			}
			else
			{
				throw new ApplicationException(global::StringLookup.GetString(75132));
			}
			return result;
		}

		private static byte ColorDistance(byte[] pixel, Color color)
		{
			// The distance is the largest per-channel absolute difference, with the pixel's bytes
			// read as blue, green, red. For example, pixel bytes 10, 200, 50 against B=0, G=180,
			// R=60 give differences 10, 20, 10, so the distance is 20.
			byte b = ((pixel[0] > color.B) ? ((byte)((int)pixel[0] - color.B)) : ((byte)(color.B - pixel[0])));
			byte b2 = ((pixel[1] > color.G) ? ((byte)((int)pixel[1] - color.G)) : ((byte)(color.G - pixel[1])));
			byte b3 = ((pixel[2] > color.R) ? ((byte)((int)pixel[2] - color.R)) : ((byte)(color.R - pixel[2])));
			byte b4 = ((b <= b2) ? b2 : b);
			return (byte)((b4 <= b3) ? ((uint)b3) : ((uint)b4));
		}

		public BitmapConvertor()
		{
			this.colorCache = new Hashtable((int)Math.Pow(2.0, 20.0), 1f);
		}
	}
}
