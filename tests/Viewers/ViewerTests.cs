/*
 * Runs the example viewer's form and its view control on screen, and checks the rendering by
 * copying the screen and counting red and green pixels. It also checks selection through a
 * simulated click and what happens when the model is replaced. Two tests use library parts without
 * a window: the entity selector choosing the nearer line, and the wireframe cache replaying its
 * drawables into a factory that records what it receives.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Color = System.Drawing.Color;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DxfViewExample;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Drawing;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;
using Xunit;

namespace QUAVIRA.Tests.Viewers
{
	public class ViewerTests
	{
		/// <summary>
		/// The red line runs along the x axis from 0 to 100. The green circle of radius 30 centred
		/// at (50, 50) spans y 20 to 80, so the two never overlap. Colour indices 1 and 3 give the
		/// pure red and green that the pixel tests look for.
		/// </summary>
		private static DxfModel CreateModel( out DxfLine line )
		{
			DxfModel model = new DxfModel();
			DxfLayer red = new DxfLayer( "Red" ) { Color = QUAVIRA.Cad.Model.Color.CreateFromColorIndex( 1 ) };
			DxfLayer green = new DxfLayer( "Green" ) { Color = QUAVIRA.Cad.Model.Color.CreateFromColorIndex( 3 ) };
			model.Layers.Add( red );
			model.Layers.Add( green );
			line = new DxfLine( new Point3D( 0, 0, 0 ), new Point3D( 100, 0, 0 ) ) { Layer = red };
			model.Entities.Add( line );
			model.Entities.Add( new DxfCircle( new Point3D( 50, 50, 0 ), 30 ) { Layer = green } );
			return model;
		}

		/// <summary>
		/// Window messages are processed ten times with 50 ms pauses, about half a second, so the
		/// form is laid out and painted before the screen is copied.
		/// </summary>
		private static void Pump()
		{
			for ( int i = 0; i < 10; i++ )
			{
				Application.DoEvents();
				Thread.Sleep( 50 );
			}
		}

		/// <summary>
		/// The thresholds accept colours close to pure red or green, not just exact matches.
		/// </summary>
		private static bool IsRed( Color c ) => c.R > 200 && c.G < 60 && c.B < 60;

		private static bool IsGreen( Color c ) => c.G > 200 && c.R < 60 && c.B < 60;

		[Fact]
		public void MainFormShowsTheEntitiesAndAClickOnTheLineNamesItInTheTitle()
		{
			DxfLine line;
			using ( MainForm form = new MainForm( CreateModel( out line ) ) )
			{
				form.StartPosition = FormStartPosition.Manual;
				// A fixed position and client size keep the captured area predictable.
				// CopyFromScreen reads what is actually shown, so the form has to be visible and
				// not covered.
				form.Location = new Point( 0, 0 );
				form.ClientSize = new Size( 300, 300 );
				form.Show();
				Pump();
				// The view is taken to be the form's first child control.
				Control view = form.Controls[0];
				Bitmap capture = new Bitmap( view.ClientSize.Width, view.ClientSize.Height );
				using ( Graphics g = Graphics.FromImage( capture ) )
					g.CopyFromScreen( view.PointToScreen( Point.Empty ), Point.Empty, capture.Size );
				// The ?? keeps only the first red pixel found in row order, the top-most and then
				// left-most one, and the click uses it.
				Point? redPixel = null;
				int reds = 0, greens = 0;
				for ( int y = 0; y < capture.Height; y++ )
					for ( int x = 0; x < capture.Width; x++ )
					{
						Color c = capture.GetPixel( x, y );
						if ( IsRed( c ) ) { reds++; redPixel = redPixel ?? new Point( x, y ); }
						if ( IsGreen( c ) ) greens++;
					}
				// The red line spans the drawing's width, the green circle is a ring above it.
				Assert.True( reds > 50, "red pixels: " + reds );
				Assert.True( greens > 100, "green pixels: " + greens );

				// A click (press and release at one pixel) on a red pixel selects the line.
				MethodInfo down = typeof( Control ).GetMethod( "OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance );
				MethodInfo up = typeof( Control ).GetMethod( "OnMouseUp", BindingFlags.NonPublic | BindingFlags.Instance );
				MouseEventArgs click = new MouseEventArgs( MouseButtons.Left, 1, redPixel.Value.X, redPixel.Value.Y, 0 );
				down.Invoke( view, new object[] { click } );
				up.Invoke( view, new object[] { click } );
				// After the click the form's title names the type and layer of the selected
				// entity.
				Assert.Equal( "LINE on layer Red", form.Text );
				form.Close();
			}
		}

		[Fact]
		public void AModelSetOnAShownViewReplacesTheDrawing()
		{
			DxfLine line;
			using ( MainForm form = new MainForm( CreateModel( out line ) ) )
			{
				form.StartPosition = FormStartPosition.Manual;
				form.Location = new Point( 0, 0 );
				form.ClientSize = new Size( 300, 300 );
				form.Show();
				Pump();
				// The new model holds the red line only, so the green circle must go.
				DxfModel next = new DxfModel();
				DxfLayer red = new DxfLayer( "Red" ) { Color = QUAVIRA.Cad.Model.Color.CreateFromColorIndex( 1 ) };
				next.Layers.Add( red );
				next.Entities.Add( new DxfLine( new Point3D( 0, 0, 0 ), new Point3D( 100, 0, 0 ) ) { Layer = red } );
				ViewControl view = (ViewControl)form.Controls[0];
				// Setting Model on a view that is already shown has to redraw it, which is why
				// messages are pumped again before the capture.
				view.Model = next;
				Pump();
				Bitmap capture = new Bitmap( view.ClientSize.Width, view.ClientSize.Height );
				using ( Graphics g = Graphics.FromImage( capture ) )
					g.CopyFromScreen( view.PointToScreen( Point.Empty ), Point.Empty, capture.Size );
				int reds = 0, greens = 0;
				for ( int y = 0; y < capture.Height; y++ )
					for ( int x = 0; x < capture.Width; x++ )
					{
						Color c = capture.GetPixel( x, y );
						if ( IsRed( c ) ) reds++;
						if ( IsGreen( c ) ) greens++;
					}
				Assert.True( reds > 50, "red pixels: " + reds );
				// Not a single green pixel shows that the old model's circle is gone entirely, not
				// just drawn over.
				Assert.Equal( 0, greens );
				form.Close();
			}
		}

		[Fact]
		public void EntitySelectorPicksTheNearerOfTwoLines()
		{
			DxfModel model = new DxfModel();
			DxfLine lower = new DxfLine( new Point3D( 0, 0, 0 ), new Point3D( 100, 0, 0 ) );
			DxfLine upper = new DxfLine( new Point3D( 0, 10, 0 ), new Point3D( 100, 10, 0 ) );
			model.Entities.Add( lower );
			model.Entities.Add( upper );
			double distance = 0;
			// With the identity matrix, model and screen coordinates coincide. The point (50, 7)
			// is 7 from the lower line and 3 from the upper one, so only the upper line comes
			// back, in one group, and distance is set by ref to 3.
			IList<IList<DxfEntity>> closest = EntitySelector.GetClosestEntities( model, GraphicsConfig.BlackBackground, Matrix4D.Identity, new Point2D( 50, 7 ), ref distance );
			Assert.Single( closest );
			Assert.Same( upper, closest[0][0] );
			Assert.Equal( 3, distance, 9 );
		}

		/// <summary>
		/// Records the geometries a factory receives: the entity of each and its polylines.
		/// </summary>
		private class RecordingFactory : IWireframeGraphicsFactory2
		{
			/// <summary>
			/// Entities are recorded in the order BeginGeometry is called, and polylines in the
			/// order CreatePolyline is called.
			/// </summary>
			public readonly List<DxfEntity> Entities = new List<DxfEntity>();
			public readonly List<Polyline4D> Polylines = new List<Polyline4D>();

			public void BeginGeometry( DxfEntity entity, DrawContext.Wireframe drawContext, ArgbColor color, bool forText, bool fill, bool isShellContribution ) => Entities.Add( entity );
			public void EndGeometry() { }
			public void CreatePolyline( DxfEntity entity, Polyline4D polyline ) => Polylines.Add( polyline );
			public void CreateShape( DxfEntity entity, IShape4D shape ) { }
		}

		[Fact]
		public void WireframeGraphics2CacheReplaysBothLinesToAFactory()
		{
			DxfModel model = new DxfModel();
			DxfLine first = new DxfLine( new Point3D( 0, 0, 0 ), new Point3D( 100, 0, 0 ) );
			DxfLine second = new DxfLine( new Point3D( 0, 10, 0 ), new Point3D( 100, 10, 0 ) );
			model.Entities.Add( first );
			model.Entities.Add( second );
			WireframeGraphics2Cache cache = new WireframeGraphics2Cache( false, false );
			cache.Config = GraphicsConfig.WhiteBackground;
			// The identity transform keeps the drawables in model coordinates, so the recorded
			// points can be compared directly with the lines' endpoints.
			cache.CreateDrawables( model, Matrix4D.Identity );

			RecordingFactory factory = new RecordingFactory();
			foreach ( IWireframeDrawable2 drawable in cache.Drawables )
				drawable.Draw( factory );
			Assert.Equal( new DxfEntity[] { first, second }, factory.Entities );
			Assert.Equal( 2, factory.Polylines.Count );
			// Polylines[1] belongs to the second line and its index 1 is that line's end point;
			// the cast makes it comparable with the model point (100, 10, 0).
			Assert.Equal( new Point3D( 100, 10, 0 ), (Point3D)factory.Polylines[1][1] );
		}
	}
}
