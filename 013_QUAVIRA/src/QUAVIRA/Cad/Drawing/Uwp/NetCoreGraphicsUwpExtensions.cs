using System;
using System.Buffers;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using QUAVIRA.Drawing;
using QUAVIRA.Math;
using Windows.Storage.Streams;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using QUAVIRA.Cad.Drawing.NetCore;

namespace QUAVIRA.Cad.Drawing.Uwp
{
	/// <summary>
	/// Extensions for NetCoreGraphics3D and NetCorePaperSpaceView to draw on
	/// a WriteAbleBitmap object.
	/// </summary>
	public static class NetCoreGraphicsUwpExtensions
	{
		/// <summary>
		/// Draws a Graphics3D to a given WriteableBitmap.
		/// </summary>
		/// <param name="writeableBitmap">The bitmap to be drawn to.</param>
		public static void Draw(this NetCoreGraphics3D graphics, WriteableBitmap writeableBitmap, Rectangle drawingBounds)
		{
			// The wrapped image only borrows the bitmap's memory, so it is disposed before the
			// manager that owns the pointer.
			using (var manager = new BitmapMemoryManager(writeableBitmap))
			{
				using (var image = Image.WrapMemory<Bgra32>(manager.Memory,
					writeableBitmap.PixelWidth, writeableBitmap.PixelHeight))
				{
					graphics.Draw<Bgra32>(image, drawingBounds);
				}
			}
		}

		/// <summary>
		/// Draws a Graphics3D to a given WriteableBitmap.
		/// </summary>
		/// <param name="writeableBitmap">The bitmap to be drawn to.</param>
		public static void Draw(this NetCoreGraphics3D graphics, WriteableBitmap writeableBitmap, Rectangle drawingBounds,
			Matrix4D transform)
		{
			using (var manager = new BitmapMemoryManager(writeableBitmap))
			{
				using (var image = Image.WrapMemory<Bgra32>(manager.Memory,
					writeableBitmap.PixelWidth, writeableBitmap.PixelHeight))
				{
					graphics.Draw(image, drawingBounds, transform);
				}
			}
		}

		/// <summary>
		/// Draws a Graphics3D to a given WriteableBitmap.
		/// </summary>
		/// <param name="writeableBitmap">The bitmap to be drawn to.</param>
		public static void Draw(this NetCoreGraphics3D graphics, WriteableBitmap writeableBitmap, Rectangle drawingBounds,
			Matrix4D transform, ArgbColor backColor)
		{
			using (var manager = new BitmapMemoryManager(writeableBitmap))
			{
				using (var image = Image.WrapMemory<Bgra32>(manager.Memory,
					writeableBitmap.PixelWidth, writeableBitmap.PixelHeight))
				{
					graphics.Draw(image, drawingBounds, transform, backColor);
				}
			}
		}
	}
}

/// <summary>
/// Exposes a WriteableBitmap's native pixel buffer as Bgra32 memory so ImageSharp draws straight
/// into the bitmap without copying.
/// </summary>
internal class BitmapMemoryManager : MemoryManager<Bgra32>
{
	private readonly WriteableBitmap _bitmap;
	private IBufferPointerSource _buffer;
	private unsafe byte* _pixelBuffer;
	private readonly int _length;

	public unsafe BitmapMemoryManager(WriteableBitmap bitmap)
	{
		_bitmap = bitmap;
		_buffer = (IBufferPointerSource)bitmap.PixelBuffer;
		// The pointer is taken once here; the span and handle below all point at this same buffer.
		_pixelBuffer = _buffer.BufferPointer;
		// Element count is in pixels, not bytes: one Bgra32 is four bytes, so a 100 x 50 bitmap
		// gives 5000 elements over 20000 bytes.
		_length = bitmap.PixelWidth * bitmap.PixelHeight;
	}

	public bool IsDisposed { get; private set; }

	protected override unsafe void Dispose(bool disposing)
	{
		if (IsDisposed)
		{
			return;
		}

		if (disposing)
		{
			// After disposal GetSpan and Pin see a null pointer, so the manager must not outlive
			// the using block.
			_pixelBuffer = null;
		}
		IsDisposed = true;
	}

	public override unsafe Span<Bgra32> GetSpan()
	{
		return new Span<Bgra32>(_pixelBuffer, _length);
	}

	public override unsafe MemoryHandle Pin(int elementIndex = 0)
	{
		// Returns a pointer to the requested element within the buffer.
		return new MemoryHandle((Bgra32*)_pixelBuffer + elementIndex);
	}

	public override void Unpin()
	{
	}
}
