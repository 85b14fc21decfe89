using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace QUAVIRA.Cad.Drawing.GDI
{
	/// <summary>
	/// Utility class for GDI drawing.
	/// </summary>
	internal sealed class GdiResourceCache
	{
		/// <summary>
		/// A hash on pen color and width.
		/// </summary>
		private struct PenKey
		{
			/// <summary>
			/// The color is kept as ARGB so two Color values with the same channels but different
			/// names compare equal.
			/// </summary>
			private int argb_;
			private float width_;

			public PenKey(System.Drawing.Color color, float width)
			{
				argb_ = color.ToArgb();
				width_ = width;
			}

			public override int  GetHashCode()
			{
			 	return argb_.GetHashCode() ^ width_.GetHashCode();
			}

			public override bool  Equals(object obj)
			{
				// Equals assumes obj is a PenKey; any other type throws an invalid cast.
				PenKey other = (PenKey) obj;
				return argb_ == other.argb_ && width_ == other.width_;
			}
		}

		/// <summary>
		/// Ensures the caches of the current thread exist.
		/// </summary>
		internal static void Initialize()
		{
			if (pens_ == null)
			{
				// 257 is only the starting capacity; the caches grow and are never pruned until
				// ReleaseResources.
				pens_ = new Dictionary<PenKey, System.Drawing.Pen>(257);
			}

			if (brushes_ == null)
			{
				brushes_ = new Dictionary<int, System.Drawing.Brush>(257);
			}

			if (bitmap_ == null)
			{
				bgraValueArray_ = new int[1];
				// The one-int pixel buffer is pinned so the bitmap can keep a fixed pointer to it;
				// DrawPixel writes the color straight into that memory.
				bgraValueHandle_ = GCHandle.Alloc(
					bgraValueArray_, GCHandleType.Pinned);
				scan0_ = Marshal.UnsafeAddrOfPinnedArrayElement(bgraValueArray_, 0);
				// A stride of 4 bytes is one 32-bit pixel, the full row of a 1x1 image.
				bitmap_ = new System.Drawing.Bitmap(1, 1,
					4, // Stride
					System.Drawing.Imaging.PixelFormat.Format32bppArgb,
					scan0_);
			}
		}

		/// <summary>
		/// Releases the cached pens, brushes and pixel bitmap of the current thread.
		/// </summary>
		public static void ReleaseResources()
		{
			if (pens_ != null)
			{
				foreach (System.Drawing.Pen pen in pens_.Values)
					pen.Dispose();
				pens_ = null;
			}

			if (brushes_ != null)
			{
				foreach (System.Drawing.Brush brush in brushes_.Values)
					brush.Dispose();
				brushes_ = null;
			}

			if (bitmap_ != null)
			{
				// The bitmap is disposed before the handle is freed so it never points at an
				// unpinned buffer.
				bitmap_.Dispose();
				bitmap_ = null;
				bgraValueHandle_.Free();
			}
		}

		/// <summary>
		/// Get an accessible pen for requested properties.
		/// </summary>
		/// <remarks>
		/// It is caller's responsbility not to dispose the returned pen.
		/// The pen returned may be reused from the pen cache.
		/// </remarks>
		/// <param name="color">Pen color.</param>
		/// <param name="width">Pen width.</param>
		/// <returns>Pen with desired properties.</returns>
		internal static System.Drawing.Pen GetPen(System.Drawing.Color color, float width)
		{
			PenKey key = new PenKey(color, width);
			System.Drawing.Pen pen;
			// Pens are keyed on color and width only; any other pen setting changed by a caller
			// stays on the shared cached pen.
			if (!pens_.TryGetValue(key, out pen))
			{
				pen = new System.Drawing.Pen(color, width);
				pen.MiterLimit = 2; // This matches AutoCAD behavior better than default value 10.
				pens_[key] = pen;
			}
			return pen;
		}

		/// <summary>
		/// Get an accessible solid brush for the requested color.
		/// </summary>
		/// <remarks>
		/// It is caller's responsbility not to dispose the returned brush.
		/// The brush returned may be reused from the brush cache.
		/// </remarks>
		/// <param name="color">Brush color.</param>
		/// <returns>Solid brush with the desired color.</returns>
		internal static System.Drawing.Brush GetBrush(System.Drawing.Color color)
		{
			int argb = color.ToArgb();
			System.Drawing.Brush brush;
			if (!brushes_.TryGetValue(argb, out brush))
			{
				brush = new System.Drawing.SolidBrush(color);
				brushes_[argb] = brush;
			}
			return brush;
		}

		/// <summary>
		/// Draw a pixel in a fast way.
		/// </summary>
		/// <param name="graphics">Graphics to draw to.</param>
		/// <param name="color">Pixel color.</param>
		/// <param name="x">X pixel coordinate.</param>
		/// <param name="y">Y pixel coordinate.</param>
		internal static void DrawPixel(System.Drawing.Graphics graphics,
			System.Drawing.Color color, int x, int y)
		{
			// Writes the color into the pinned pixel and then draws that 1x1 bitmap, so each call
			// overwrites the previous pixel color.
			Marshal.WriteInt32(scan0_, color.ToArgb());
			graphics.DrawImage(bitmap_, x, y, 1, 1);
		}

		[ThreadStatic]
		private static Dictionary<PenKey, System.Drawing.Pen> pens_;
		[ThreadStatic]
		private static Dictionary<int, System.Drawing.Brush> brushes_;
		[ThreadStatic]
		private static System.Drawing.Bitmap bitmap_;
		[ThreadStatic]
		private static int[] bgraValueArray_;
		[ThreadStatic]
		private static IntPtr scan0_;
		[ThreadStatic]
		private static GCHandle bgraValueHandle_;
	}
}
