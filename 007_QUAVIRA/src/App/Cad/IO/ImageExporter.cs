using System.Collections.Generic;
using System.Drawing;
using Color = System.Drawing.Color;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.Drawing.GDI;
using QUAVIRA.Cad.Drawing.Wireframe;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Drawing;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.IO
{
	/// <summary>
	/// Draws a model into a bitmap of a given size, fitted and centred with a margin of
	/// <see cref="Margin"/> pixels (through <see cref="ImageExporterV2"/> where the model is drawn
	/// through drawables), and encodes images in the common formats.
	/// </summary>
	public static class ImageExporter
	{
		/// <summary>
		/// The space left free on each side of the drawing.
		/// </summary>
		public const int Margin = 2;

		/// <summary>
		/// The model space of <paramref name="model"/> in a bitmap of <paramref name="size"/>.
		/// </summary>
		public static Bitmap CreateAutoSizedBitmap( DxfModel model, Matrix4D transform, GraphicsConfig graphicsConfig, Size size )
		{
			return CreateAutoSizedBitmap( model, null, null, transform, graphicsConfig, SmoothingMode.AntiAlias, size );
		}

		/// <summary>
		/// The model space of <paramref name="model"/> in a bitmap of <paramref name="size"/>,
		/// drawn with <paramref name="smoothingMode"/>.
		/// </summary>
		public static Bitmap CreateAutoSizedBitmap( DxfModel model, Matrix4D transform, GraphicsConfig graphicsConfig, SmoothingMode smoothingMode, Size size )
		{
			return CreateAutoSizedBitmap( model, null, null, transform, graphicsConfig, smoothingMode, size );
		}

		/// <summary>
		/// <paramref name="layout"/> of <paramref name="model"/> (model space when null) in a bitmap
		/// of <paramref name="size"/>; a paper space layout shows model space through
		/// <paramref name="viewports"/> (all of its viewports when null).
		/// </summary>
		public static Bitmap CreateAutoSizedBitmap( DxfModel model, DxfLayout layout, ICollection<DxfViewport> viewports, Matrix4D transform, GraphicsConfig graphicsConfig, Size size )
		{
			return CreateAutoSizedBitmap( model, layout, viewports, transform, graphicsConfig, SmoothingMode.AntiAlias, size );
		}

		/// <summary>
		/// The model space of <paramref name="model"/>, drawn by <paramref name="graphics"/> on
		/// <paramref name="backColor"/>, in a bitmap of <paramref name="size"/>.
		/// </summary>
		public static Bitmap CreateAutoSizedBitmap( DxfModel model, GDIGraphics3D graphics, Matrix4D transform, Color backColor, Size size )
		{
			graphics.CreateDrawables( model, transform );
			Bounds3D bounds = new Bounds3D();
			graphics.UpdateBounds( bounds, Matrix4D.Identity );
			if ( !bounds.Initialized )
				return CreateEmptyBitmap( backColor, size.Width, size.Height );
			Bitmap bitmap = new Bitmap( size.Width, size.Height );
			using ( Graphics g = Graphics.FromImage( bitmap ) )
			{
				g.Clear( backColor );
				ImageExporterV2.DefaultSetupGraphics( g );
				graphics.Draw( g, GetFitTransform( bounds, size ) );
			}
			return bitmap;
		}

		/// <summary>
		/// A bitmap of <paramref name="width"/> by <paramref name="height"/> filled with
		/// <paramref name="backColor"/>.
		/// </summary>
		public static Bitmap CreateEmptyBitmap( Color backColor, int width, int height )
		{
			Bitmap bitmap = new Bitmap( width, height );
			using ( Graphics g = Graphics.FromImage( bitmap ) )
				g.Clear( backColor );
			return bitmap;
		}

		public static void EncodeImageToBmp( Image image, Stream stream )
		{
			image.Save( stream, ImageFormat.Bmp );
		}

		public static void EncodeImageToGif( Image image, Stream stream )
		{
			image.Save( stream, ImageFormat.Gif );
		}

		public static void EncodeImageToTiff( Image image, Stream stream )
		{
			image.Save( stream, ImageFormat.Tiff );
		}

		public static void EncodeImageToPng( Image image, Stream stream )
		{
			image.Save( stream, ImageFormat.Png );
		}

		public static void EncodeImageToJpeg( Image image, Stream stream )
		{
			image.Save( stream, ImageFormat.Jpeg );
		}

		/// <summary>
		/// Encodes with the encoder of <paramref name="mimeType"/> (image/jpeg, image/png...) and
		/// <paramref name="encoderParameters"/>.
		/// </summary>
		public static void EncodeImage( Image image, Stream stream, string mimeType, EncoderParameters encoderParameters )
		{
			foreach ( ImageCodecInfo codec in ImageCodecInfo.GetImageEncoders() )
			{
				if ( codec.MimeType == mimeType )
				{
					image.Save( stream, codec, encoderParameters );
					return;
				}
			}
			throw new System.ArgumentException( "No image encoder for " + mimeType, "mimeType" );
		}

		private static Bitmap CreateAutoSizedBitmap( DxfModel model, DxfLayout layout, ICollection<DxfViewport> viewports, Matrix4D transform, GraphicsConfig graphicsConfig, SmoothingMode smoothingMode, Size size )
		{
			layout = layout ?? model.ModelLayout;
			IDrawable drawable = CreateDrawable( model, layout, viewports, graphicsConfig, transform );
			IDrawableInstance instance = DrawableUtil.CreateDrawableInstance( new DrawableDrawContext( model, layout, graphicsConfig ), drawable );
			// ImageExporterV2 fits the drawing with its margin and crops the image to it; the
			// drawing is then centred in the bitmap of the size asked for.
			Bitmap bitmap = CreateEmptyBitmap( graphicsConfig.BackColor, size.Width, size.Height );
			using ( Bitmap fitted = ImageExporterV2.CreateAutoSizedBitmap( model, layout, drawable, instance, graphicsConfig,
				setup => { setup.SmoothingMode = smoothingMode; setup.PixelOffsetMode = PixelOffsetMode.HighQuality; }, Matrix4D.Identity, size ) )
			using ( Graphics g = Graphics.FromImage( bitmap ) )
				g.DrawImageUnscaled( fitted, ( size.Width - fitted.Width ) / 2, ( size.Height - fitted.Height ) / 2 );
			return bitmap;
		}

		internal static IDrawable CreateDrawable( DxfModel model, DxfLayout layout, ICollection<DxfViewport> viewports, GraphicsConfig graphicsConfig, Matrix4D transform )
		{
			if ( layout == null || !layout.PaperSpace )
				return DrawableUtil.CreateDrawables( null, graphicsConfig, model, transform );
			if ( viewports == null )
				return DrawableUtil.CreateDrawables( null, graphicsConfig, model, layout );
			DrawableList drawables = new DrawableList();
			DrawableUtil.CreateDrawables( null, drawables, graphicsConfig, model, model.Entities, layout.Entities, layout, viewports );
			return drawables;
		}

		/// <summary>
		/// Fits <paramref name="bounds"/> into <paramref name="size"/> less the margins, centred,
		/// with Y up in the drawing and down in the image.
		/// </summary>
		private static Matrix4D GetFitTransform( Bounds3D bounds, Size size )
		{
			Point3D center = bounds.Center;
			return Transformation4D.GetScaleTransform(
				bounds.Corner1, bounds.Corner2, center,
				new Point3D( Margin, size.Height - Margin, 0 ), new Point3D( size.Width - Margin, Margin, 0 ),
				new Point3D( 0.5 * size.Width, 0.5 * size.Height, 0 ), out _ );
		}
	}
}
