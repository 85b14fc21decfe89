/*
 * Tests the thumbnail extension's CreateThumbnail through a helper that gives it a new temporary
 * folder and captures what it writes to standard error. Two tests check the empty result, the
 * retry flag and the logged message, first for an item name without an extension and then for a
 * file that cannot be read. A third test runs the drawing step directly on a model built in code
 * and inspects the bitmap's pixels.
 */
using System;
using System.Drawing;
using System.IO;
using Microsoft.SharePoint;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.Drawing.GDI;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Math;
using SoltaZo;
using Xunit;

namespace QUAVIRA.Tests.SoltaZo
{
	public class SoltaZoTests
	{
		private static string CreateThumbnail( SPListItem item, ref bool retry, out string log )
		{
			// A folder name without a dot: CreateThumbnail looks for the extension's dot in the
			// whole path.
			string folder = Path.Combine( Path.GetTempPath(), "soltazo" + Guid.NewGuid().ToString( "N" ) );
			Directory.CreateDirectory( folder );
			// Standard error is redirected to a StringWriter so the extension's log can be read.
			// The finally block restores the earlier writer, sets the out log and deletes the
			// folder, even when the call throws.
			TextWriter error = Console.Error;
			StringWriter captured = new StringWriter();
			Console.SetError( captured );
			try
			{
				return new LorlevoPreviewExtension().CreateThumbnail( item, 0, folder, ref retry );
			}
			finally
			{
				Console.SetError( error );
				log = captured.ToString();
				Directory.Delete( folder, true );
			}
		}

		[Fact]
		public void AnItemNameWithoutExtensionGivesNoThumbnailAndLogsTheError()
		{
			string file = Path.GetTempFileName();
			bool retry = false;
			string log;
			// The temporary file exists and can be read, so the failure comes only from the
			// missing extension and leaves retry false.
			string result = CreateThumbnail( new SPListItem( "drawing", new SPFile( file ) ), ref retry, out log );
			File.Delete( file );
			Assert.Equal( "", result );
			Assert.False( retry );
			Assert.Contains( "ERROR: CreateThumbnailFromCAD failed", log );
		}

		[Fact]
		public void AnItemThatCannotBeReadIsRetriedAtTheNextRun()
		{
			bool retry = false;
			string log;
			// A path that does not exist makes the read fail, and the extension marks such an item
			// for retry.
			string result = CreateThumbnail( new SPListItem( "plan.dwg", new SPFile( "/nonexistent/plan.dwg" ) ), ref retry, out log );
			Assert.Equal( "", result );
			Assert.True( retry );
			Assert.Contains( "Cannot read item", log );
		}

		[Fact]
		public void TheThumbnailStepDrawsTheModelOnBlack()
		{
			// CADToJPEG's step after reading (the readers refuse here without a licence, so the
			// model is built in code): through GDIGraphics3D into a 1200 x 1200 image on black.
			DxfModel model = new DxfModel();
			model.Entities.Add( new DxfLine( new Point3D( 0, 0, 0 ), new Point3D( 100, 50, 0 ) ) { Color = EntityColor.CreateFromColorIndex( 1 ) } );
			GDIGraphics3D graphics3D = new GDIGraphics3D( GraphicsConfig.BlackBackgroundCorrectForBackColor );
			using ( Bitmap image = ImageExporter.CreateAutoSizedBitmap( model, graphics3D, Matrix4D.Identity, System.Drawing.Color.Black, new Size( 1200, 1200 ) ) )
			{
				int red = 0;
				// Every second pixel is sampled in both directions, a quarter of the image, and
				// more than 100 red samples show that the line was drawn in colour index 1.
				for ( int y = 0; y < image.Height; y += 2 )
					for ( int x = 0; x < image.Width; x += 2 )
					{
						System.Drawing.Color c = image.GetPixel( x, y );
						if ( c.R > 200 && c.G < 60 && c.B < 60 )
							red++;
					}
				Assert.True( red > 100, "red " + red );
				// ToArgb compares the whole colour, alpha included, so this corner must be exactly
				// the opaque black background.
				Assert.Equal( System.Drawing.Color.Black.ToArgb(), image.GetPixel( 0, image.Height - 1 ).ToArgb() );
			}
		}
	}
}
