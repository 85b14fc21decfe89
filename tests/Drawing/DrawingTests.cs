using System;
using System.Drawing;
using Color = System.Drawing.Color;
using System.IO;
using System.Reflection;
using System.Web;
using System.Web.Hosting;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.Drawing.Wireframe;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;
using WebApplication;
using Xunit;

namespace QUAVIRA.Tests.Drawing
{
	/// <summary>
	/// The web handler's tests change the working directory (where the model looks for its text
	/// font), so these tests run apart from the others.
	/// </summary>
	[CollectionDefinition( "Drawing", DisableParallelization = true )]
	public class DrawingCollection
	{
	}

	[Collection( "Drawing" )]
	public class DrawingTests
	{
		/// <summary>
		/// A worker request for GenerateImage.ashx that keeps the bytes of the response.
		/// </summary>
		private class ResponseCapture : SimpleWorkerRequest
		{
			public readonly MemoryStream Body = new MemoryStream();

			public ResponseCapture( string query )
				: base( "/", Path.GetTempPath(), "GenerateImage.ashx", query, new StringWriter() )
			{
			}

			public override void SendResponseFromMemory( byte[] data, int length )
			{
				Body.Write( data, 0, length );
			}
		}

		private static bool IsGreen( Color c ) => c.G > c.R + 60 && c.G > c.B + 60;

		private static bool IsDark( Color c ) => c.R < 80 && c.G < 80 && c.B < 80;

		private static DxfModel CreateWebDrawing( double width, double height )
		{
			MethodInfo createDrawing = typeof( GenerateImage ).GetMethod( "CreateDrawing", BindingFlags.NonPublic | BindingFlags.Static );
			return (DxfModel)createDrawing.Invoke( null, new object[] { width, height } );
		}

		/// <summary>
		/// Runs <paramref name="action"/> in the web application's folder, as xsp4 serves it: the
		/// model finds its text font there, txt.shx. (TrueType text can't be laid out here: its
		/// metrics are measured on a hidden string.)
		/// </summary>
		private static void WithDigitFont( Action action )
		{
			string workingDirectory = Environment.CurrentDirectory;
			try
			{
				Environment.CurrentDirectory = Path.Combine( AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "008_WebApplication" );
				action();
			}
			finally
			{
				Environment.CurrentDirectory = workingDirectory;
			}
		}

		[Fact]
		public void WebHandlerAnswersJpegOfGreenRectangleWithDarkDimensionTexts()
		{
			ResponseCapture request = new ResponseCapture( "width=100&height=40" );
			HttpContext context = new HttpContext( request );
			WithDigitFont( () =>
			{
				new GenerateImage().ProcessRequest( context );
				context.Response.Flush();
			} );

			Assert.Equal( "image/jpeg", context.Response.ContentType );
			using ( Bitmap image = new Bitmap( new MemoryStream( request.Body.ToArray() ) ) )
			{
				Assert.Equal( 500, image.Width );
				Assert.Equal( 400, image.Height );
				int minX = int.MaxValue, minY = int.MaxValue, maxX = -1, maxY = -1;
				for ( int y = 0; y < image.Height; y++ )
					for ( int x = 0; x < image.Width; x++ )
						if ( IsGreen( image.GetPixel( x, y ) ) )
						{
							minX = System.Math.Min( minX, x ); maxX = System.Math.Max( maxX, x );
							minY = System.Math.Min( minY, y ); maxY = System.Math.Max( maxY, y );
						}
				// The green rectangle is 100 by 40: its pixels span a box of that shape.
				Assert.True( maxX > minX && maxY > minY );
				Assert.InRange( (double)( maxX - minX ) / ( maxY - minY ), 2.2, 2.8 );
				// Its edges are green, its inside is white.
				Assert.True( IsGreen( image.GetPixel( ( minX + maxX ) / 2, minY ) ) || IsGreen( image.GetPixel( ( minX + maxX ) / 2, minY + 1 ) ) );
				Assert.False( IsGreen( image.GetPixel( ( minX + maxX ) / 2, ( minY + maxY ) / 2 ) ) );

				// The dimension of the top side: its line is the darkest row above the rectangle,
				// its text 100.0 lies above the line (clear of the arrow heads).
				int lineRow = DarkestLine( image, 0, minY - 1, true );
				int darkAbove = CountDark( image, minX, maxX, 0, lineRow - 8 );
				// The dimension of the right side: its line is the darkest column right of the
				// rectangle, its text 40.0 lies between the rectangle and the line.
				int lineColumn = DarkestLine( image, maxX + 1, image.Width - 1, false );
				int darkRight = CountDark( image, maxX + 2, lineColumn - 8, minY, maxY );
				Assert.True( darkAbove > 30, "dark pixels above the top dimension line: " + darkAbove );
				Assert.True( darkRight > 30, "dark pixels left of the right dimension line: " + darkRight );
			}
		}

		private static int DarkestLine( Bitmap image, int from, int to, bool rows )
		{
			int best = -1, bestCount = -1;
			for ( int i = from; i <= to; i++ )
			{
				int count = rows ? CountDark( image, 0, image.Width - 1, i, i ) : CountDark( image, i, i, 0, image.Height - 1 );
				if ( count > bestCount )
				{
					best = i;
					bestCount = count;
				}
			}
			return best;
		}

		private static int CountDark( Bitmap image, int x0, int x1, int y0, int y1 )
		{
			int count = 0;
			for ( int y = System.Math.Max( 0, y0 ); y <= System.Math.Min( image.Height - 1, y1 ); y++ )
				for ( int x = System.Math.Max( 0, x0 ); x <= System.Math.Min( image.Width - 1, x1 ); x++ )
					if ( IsDark( image.GetPixel( x, y ) ) )
						count++;
			return count;
		}

		[Fact]
		public void BoundsOfTheWebDrawingHoldTheRectangleAndBothDimensionLines()
		{
			BoundsCalculator calculator = new BoundsCalculator();
			WithDigitFont( () => calculator.GetBounds( CreateWebDrawing( 100, 40 ) ) );
			Bounds3D bounds = calculator.Bounds;
			Assert.True( bounds.Initialized );
			Assert.True( bounds.Min.X <= 0 && bounds.Min.Y <= 0 );
			// The dimension of the right side lies at x = 150, the one of the top side at y = 60.
			Assert.True( bounds.Max.X >= 150, "max x " + bounds.Max.X );
			Assert.True( bounds.Max.Y >= 60, "max y " + bounds.Max.Y );
		}

		[Fact]
		public void ExportedPngShowsEachEntityInItsLayersColour()
		{
			DxfModel model = new DxfModel();
			DxfLayer red = new DxfLayer( "Red" ) { Color = QUAVIRA.Cad.Model.Color.CreateFromColorIndex( 1 ) };
			DxfLayer blue = new DxfLayer( "Blue" ) { Color = QUAVIRA.Cad.Model.Color.CreateFromColorIndex( 5 ) };
			model.Layers.Add( red );
			model.Layers.Add( blue );
			model.Entities.Add( new DxfLine( new Point3D( 0, 0, 0 ), new Point3D( 100, 0, 0 ) ) { Layer = red } );
			model.Entities.Add( new DxfCircle( new Point3D( 50, 50, 0 ), 30 ) { Layer = blue } );

			MemoryStream png = new MemoryStream();
			using ( Bitmap bitmap = ImageExporter.CreateAutoSizedBitmap( model, Matrix4D.Identity, GraphicsConfig.WhiteBackground, new Size( 200, 200 ) ) )
				ImageExporter.EncodeImageToPng( bitmap, png );
			png.Position = 0;
			using ( Bitmap image = new Bitmap( png ) )
			{
				int redPixels = 0, bluePixels = 0, redTop = int.MaxValue, redBottom = -1, blueBottom = -1;
				for ( int y = 0; y < image.Height; y++ )
					for ( int x = 0; x < image.Width; x++ )
					{
						Color c = image.GetPixel( x, y );
						if ( c.R > c.G + 60 && c.R > c.B + 60 )
						{
							redPixels++;
							redTop = System.Math.Min( redTop, y );
							redBottom = System.Math.Max( redBottom, y );
						}
						else if ( c.B > c.R + 60 && c.B > c.G + 60 )
						{
							bluePixels++;
							blueBottom = System.Math.Max( blueBottom, y );
						}
					}
				// The line (y = 0) is the bottom of the drawing, a thin horizontal band below the circle.
				Assert.True( redPixels > 50, "red " + redPixels );
				Assert.True( bluePixels > 100, "blue " + bluePixels );
				Assert.True( redBottom - redTop <= 3, "red rows " + redTop + ".." + redBottom );
				Assert.True( redTop > blueBottom, "red from row " + redTop + ", blue down to row " + blueBottom );
			}
		}

		/// <summary>
		/// A polyline drawn with a line type whose shapes stand off the line, clipped where the
		/// clip cuts the shapes but not the line: the line lies wholly inside, then wholly outside.
		/// </summary>
		[Fact]
		public void PolylineWhollyInsideOrOutsideWithCutLineTypeShapesClipsToLineAndShapePieces()
		{
			DxfModel model = new DxfModel();
			DxfTextStyle style = new DxfTextStyle( "DIGITS", Path.Combine( AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "008_WebApplication", "txt.shx" ) );
			model.TextStyles.Add( style );
			// A dash of 2, then a gap of 2 holding the digit 1 (8 high in the font) at a tenth of
			// its size, 0.5 above the line: the digits span y = 0.5 to 1.3.
			DxfLineType lineType = new DxfLineType( "DIGITS", 2, -2 );
			lineType.Elements[1].ElementType = DxfLineType.ElementType.IsShape;
			lineType.Elements[1].ShapeNumber = (short)'1';
			lineType.Elements[1].TextStyle = style;
			lineType.Elements[1].Scale = 0.1;
			lineType.Elements[1].Offset = new Vector2D( 0, 0.5 );
			model.LineTypes.Add( lineType );
			// The clip box cuts the digits at y = 0.9, with the line (y = 0) inside, then at y = 0.6,
			// with the line outside.
			foreach ( double[] yRange in new[] { new[] { -1, 0.9 }, new[] { 0.6, 2 } } )
			{
				DrawableDrawContext context = new DrawableDrawContext( model, model.ModelLayout, GraphicsConfig.WhiteBackground );
				context.SetTransforms( Matrix4D.Identity, Matrix4D.Identity, false );
				context.SetCurrentEntity( new DxfLine( new Point3D( 0, 0, 0 ), new Point3D( 20, 0, 0 ) ) { LineType = lineType } );
				context.LineType = lineType;
				BlinnClipper3D clipper = new BlinnClipper3D( -1, 21, yRange[0], yRange[1], -1, 1, true, true );
				context.ContextState = new ClipScope( new ClippedDrawable( clipper, null ), Matrix4D.Identity, context.CurrentCsDepth );
				IDrawable polyline = PolylineDrawable2.CreateDrawable( new Polyline3D( false, new Point3D( 0, 0, 0 ), new Point3D( 10, 0, 0 ), new Point3D( 20, 0, 0 ) ) );
				IDrawable clipped;
				Assert.Equal( InsideTestResult.BothSides, polyline.Clip( context, out clipped ) );
				Assert.IsType<DrawableList>( clipped );
			}
		}

		/// <summary>
		/// A polyline with pattern indices, wholly inside the clip while its line type shapes are
		/// cut: clipping it keeps its own pattern indices for the next draw and clip.
		/// </summary>
		[Fact]
		public void ClippedPolylineWhollyInsideWithCutLineTypeShapesKeepsItsPatternIndices()
		{
			DxfModel model = new DxfModel();
			DxfTextStyle style = new DxfTextStyle( "DIGITS", Path.Combine( AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "008_WebApplication", "txt.shx" ) );
			model.TextStyles.Add( style );
			// Two dashes of 2 with no gap, the second holding the digit 1 as above: a line type
			// drawn as a continuous line with shapes.
			DxfLineType lineType = new DxfLineType( "DIGITS", 2, 2 );
			lineType.Elements[1].ElementType = DxfLineType.ElementType.IsShape;
			lineType.Elements[1].ShapeNumber = (short)'1';
			lineType.Elements[1].TextStyle = style;
			lineType.Elements[1].Scale = 0.1;
			lineType.Elements[1].Offset = new Vector2D( 0, 0.5 );
			model.LineTypes.Add( lineType );
			DrawableDrawContext context = new DrawableDrawContext( model, model.ModelLayout, GraphicsConfig.WhiteBackground );
			context.SetTransforms( Matrix4D.Identity, Matrix4D.Identity, false );
			context.SetCurrentEntity( new DxfLine( new Point3D( 0, 0, 0 ), new Point3D( 20, 0, 0 ) ) { LineType = lineType } );
			context.LineType = lineType;
			// The line (y = 0) lies inside, the digits (y = 0.5 to 1.3) are cut at y = 0.9.
			context.ContextState = new ClipScope( new ClippedDrawable( new BlinnClipper3D( -1, 21, -1, 0.9, -1, 1, true, true ), null ), Matrix4D.Identity, context.CurrentCsDepth );
			ClippedPolylineDrawable polyline = new ClippedPolylineDrawable( new ClippedPolyline3D( new Polyline3D( false, new Point3D( 0, 0, 0 ), new Point3D( 10, 0, 0 ), new Point3D( 20, 0, 0 ) ) ), 0, ClippedPolylineDrawable.DefaultIndices );
			IDrawable clipped;
			Assert.Equal( InsideTestResult.BothSides, polyline.Clip( context, out clipped ) );
			Assert.Same( ClippedPolylineDrawable.DefaultIndices, polyline.PatternIndices );
		}

		/// <summary>
		/// A line type shape is clipped by the clipper that its caller hands it.
		/// </summary>
		[Fact]
		public void LineTypeShapeIsClippedByTheClipperItIsGiven()
		{
			DxfModel model = new DxfModel();
			DrawableDrawContext context = new DrawableDrawContext( model, model.ModelLayout, GraphicsConfig.WhiteBackground );
			context.SetTransforms( Matrix4D.Identity, Matrix4D.Identity, false );
			// The clip scope in force keeps x up to 2, the clipper handed over keeps the whole line.
			context.ContextState = new ClipScope( new ClippedDrawable( new BlinnClipper3D( -1, 2, -1, 1, -1, 1, true, true ), null ), Matrix4D.Identity, context.CurrentCsDepth );
			GeneralShape2D line = new GeneralShape2D();
			line.MoveTo( 0, 0 );
			line.LineTo( 4, 0 );
			ShapeDrawable shape = new ShapeDrawable( new FillableShape2D( line, false ), Matrix2D.Identity, Point2D.Zero );
			bool allInside = true, allOutside = true;
			System.Collections.Generic.List<PolylineSet> pieces = new System.Collections.Generic.List<PolylineSet>();
			shape.RenderClipped( context, Matrix4D.Identity, new BlinnClipper3D( -10, 10, -10, 10, -10, 10, true, true ), pieces.Add, ref allInside, ref allOutside );
			Assert.True( allInside );
			Assert.False( allOutside );
			Assert.Equal( 4, Assert.Single( Assert.Single( pieces ).Polylines )[1].X, 9 );
		}

		/// <summary>
		/// Draws a filled shape of a closed square and then an open line at y = 40 from x = 30 to
		/// 60, the line's subpath never closed, and counts the red pixels of the line's row.
		/// </summary>
		private static int RedPixelsOfUnclosedLastSubpath( Action<ShapeDrawable, DrawableDrawContext, IDrawer2D> draw )
		{
			DxfModel model = new DxfModel();
			DrawableDrawContext context = new DrawableDrawContext( model, model.ModelLayout, GraphicsConfig.WhiteBackground );
			context.SetTransforms( Matrix4D.Identity, Matrix4D.Identity, false );
			GeneralShape2D shape = new GeneralShape2D();
			shape.AddSquare( new Point2D( 10, 10 ), 5 );
			shape.MoveTo( 30, 40 );
			shape.LineTo( 60, 40 );
			using ( Bitmap bitmap = new Bitmap( 64, 64 ) )
			{
				using ( Graphics graphics = Graphics.FromImage( bitmap ) )
				{
					graphics.Clear( Color.White );
					draw( new ShapeDrawable( new FillableShape2D( shape, true ), Matrix2D.Identity, Point2D.Zero ), context, new QUAVIRA.Cad.Drawing.Wireframe.Gdi.GdiDrawer( context, graphics ) );
				}
				int red = 0;
				for ( int x = 32; x <= 58; x++ )
				{
					Color c = bitmap.GetPixel( x, 40 );
					if ( c.R > c.G + 60 && c.R > c.B + 60 )
						red++;
				}
				return red;
			}
		}

		[Fact]
		public void FilledShapeDrawsItsLastSubpathThatIsNeverClosedAsALine()
		{
			Assert.Equal( 27, RedPixelsOfUnclosedLastSubpath( ( shape, context, drawer ) => shape.Draw( context, drawer ) ) );
		}

		[Fact]
		public void FilledExtrudedShapeDrawsItsLastSubpathThatIsNeverClosedAsALine()
		{
			Assert.Equal( 27, RedPixelsOfUnclosedLastSubpath( ( shape, context, drawer ) => shape.DrawWithOffset( context, 5, drawer ) ) );
		}

		/// <summary>
		/// A hatch whose pattern is too dense, partly clipped, then drawn with too-dense patterns
		/// discarded: the clipped part draws nothing.
		/// </summary>
		[Fact]
		public void PartlyClippedTooDenseHatchIsHandledAsOverflow()
		{
			DxfModel model = new DxfModel();
			GraphicsConfig config = (GraphicsConfig)GraphicsConfig.WhiteBackground.Clone();
			config.HatchOverflowHandling = HatchOverflowHandling.Discard;
			config.MaxHatchPatternLineRepeatCount = 10;
			config.MaxHatchPatternDashPatternRepeatCount = 10;
			DxfPattern pattern = new DxfPattern( "LINES" );
			pattern.Lines.Add( new DxfPattern.Line { Offset = new Vector2D( 0, 4 ) } );
			DxfHatch hatch = new DxfHatch { Pattern = pattern };
			HatchDrawable drawable = new HatchDrawable { Transform = Matrix4D.Identity };
			Polyline2D square = new Polyline2D( true, new[] { new Point2D( 2, 2 ), new Point2D( 60, 2 ), new Point2D( 60, 60 ), new Point2D( 2, 60 ) } );
			drawable.Boundaries.Add( new HatchDrawable.HatchBoundary( Point2D.Zero, new System.Collections.Generic.List<Polyline2D> { square }, 1000, 1000 ) );
			drawable.ComputeRepeatCounts();
			DrawableDrawContext context = new DrawableDrawContext( model, model.ModelLayout, config );
			context.SetTransforms( Matrix4D.Identity, Matrix4D.Identity, false );
			context.ContextState = new ClipScope( new ClippedDrawable( new BlinnClipper3D( 0, 30, 0, 64, -1, 1, true, true ), null ), Matrix4D.Identity, context.CurrentCsDepth );
			IDrawable clipped;
			Assert.Equal( InsideTestResult.BothSides, drawable.Clip( context, out clipped ) );
			context.SetCurrentEntity( hatch );
			using ( Bitmap bitmap = new Bitmap( 64, 64 ) )
			{
				using ( Graphics graphics = Graphics.FromImage( bitmap ) )
				{
					graphics.Clear( Color.White );
					clipped.Draw( context, new QUAVIRA.Cad.Drawing.Wireframe.Gdi.GdiDrawer( context, graphics ) );
				}
				for ( int y = 0; y < 64; y++ )
					for ( int x = 0; x < 64; x++ )
						Assert.Equal( Color.White.ToArgb(), bitmap.GetPixel( x, y ).ToArgb() );
			}
		}

		/// <summary>
		/// A drawable store shared by two draws of the model space with different model transforms:
		/// the second draw is not the first one's.
		/// </summary>
		[Fact]
		public void SharedDrawableStoreDrawsTheModelSpaceWithTheTransformAskedFor()
		{
			DxfModel model = new DxfModel();
			model.Entities.Add( new DxfLine( new Point3D( 0, 0, 0 ), new Point3D( 10, 0, 0 ) ) );
			DrawableStore store = new DrawableStore();
			DrawableUtil.CreateDrawables( store, GraphicsConfig.WhiteBackground, model, Transformation4D.Translation( 100, 0, 0 ) );
			IDrawable drawable = DrawableUtil.CreateDrawables( store, GraphicsConfig.WhiteBackground, model, Matrix4D.Identity );
			DrawableDrawContext context = new DrawableDrawContext( model, model.ModelLayout, GraphicsConfig.WhiteBackground );
			context.SetTransforms( Matrix4D.Identity, Matrix4D.Identity, false );
			Bounds3D bounds = new Bounds3D();
			drawable.GetWorldBounds( context, bounds, false );
			Assert.Equal( 10, bounds.Max.X, 9 );
		}

		[Fact]
		public void LineTypeScaleOfASkewedUniformTransformIsItsScaleAndKeepsItsZAxis()
		{
			// Every axis is 2 long, but the y axis leans 45 degrees towards the x axis.
			double h = System.Math.Sqrt( 2 );
			Matrix3D skewed = new Matrix3D( 2, h, 0, 0, h, 0, 0, 0, 2 );
			ILineTypeScaler scaler = LineTypeScalerFactory.CreateLineTypeScaler( skewed );
			Assert.Equal( 2.0, scaler.GetScaledLength( new Vector2D( 1, 0 ) ), 9 );
			Matrix3D corrected = scaler.ApplyWcsToOcsCorrection( skewed );
			Assert.Equal( 0.0, corrected.M02, 9 );
			Assert.Equal( 0.0, corrected.M12, 9 );
			Assert.Equal( 2.0, corrected.M22, 9 );
		}
	}
}
