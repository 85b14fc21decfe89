/*
 * Exports a small two-layer model to PDF and to SVG, as CadLibConv does, and reads the output back
 * to check it. PdfPig reads the PDF and LINQ to XML reads the SVG. CreateModel builds the model
 * and GetBounds measures it. DxfUtil.GetScaleTransform turns those bounds into a transform that
 * fits the drawing inside the page margins with its top centre on the top margin. The last test
 * checks GetScaleTransform on its own, with numbers worked by hand.
 */
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Math;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Core;
using Xunit;

namespace QUAVIRA.Tests.Export
{
	public class ExportTests
	{
		/// <summary>
		/// A red line 0.5 mm wide on layer Red and a blue circle on layer Blue.
		/// </summary>
		private static DxfModel CreateModel()
		{
			DxfModel model = new DxfModel();
			DxfLayer red = new DxfLayer( "Red" ) { Color = Color.CreateFromColorIndex( 1 ) };
			DxfLayer blue = new DxfLayer( "Blue" ) { Color = Color.CreateFromColorIndex( 5 ) };
			model.Layers.Add( red );
			model.Layers.Add( blue );
			// LineWeight is in hundredths of a millimetre: 50 means 0.5 mm.
			model.Entities.Add( new DxfLine( new Point3D( 0, 0, 0 ), new Point3D( 100, 0, 0 ) ) { Layer = red, LineWeight = 50 } );
			// A radius of 30 about (50, 30) spans y 0 to 60 and x 20 to 80. With the line, the
			// bounds run from (0, 0) to (100, 60).
			model.Entities.Add( new DxfCircle( new Point3D( 50, 30, 0 ), 30 ) { Layer = blue } );
			return model;
		}

		private static Bounds3D GetBounds( DxfModel model )
		{
			BoundsCalculator calculator = new BoundsCalculator();
			calculator.GetBounds( model );
			return calculator.Bounds;
		}

		[Fact]
		public void PdfPageOfLetterSizeHoldsTheEntitiesInsideTheMarginsWithTheirColoursAndWeights()
		{
			// As CadLibConv does: Letter, half inch margins, the drawing's top centre at the top.
			DxfModel model = CreateModel();
			Bounds3D bounds = GetBounds( model );
			PaperSize paperSize = PaperSizes.GetPaperSize( PaperKind.Letter );
			// Letter is 612 by 792 points, so half-inch margins leave a 540 by 720 box. Scaling
			// 100 by 60 by 5.4 gives 540 by 324, which fits, while a height-based scale of 12
			// would not. The top centre (50, 60) lands on (306, 756).
			Matrix4D transform = DxfUtil.GetScaleTransform( bounds.Corner1, bounds.Corner2, new Point3D( bounds.Center.X, bounds.Corner2.Y, 0 ),
				new Point3D( 36, 36, 0 ), new Point3D( 576, 756, 0 ), new Point3D( 306, 756, 0 ) );
			MemoryStream stream = new MemoryStream();
			PdfExporter exporter = new PdfExporter( stream );
			exporter.DrawPage( model, GraphicsConfig.WhiteBackgroundCorrectForBackColor, transform, paperSize );
			// The PDF is read only after EndDocument has finished it.
			exporter.EndDocument();

			using ( PdfDocument document = PdfDocument.Open( stream.ToArray() ) )
			{
				Assert.Equal( 1, document.NumberOfPages );
				var page = document.GetPage( 1 );
				Assert.Equal( 612, page.Width, 3 );
				Assert.Equal( 792, page.Height, 3 );
				var paths = page.ExperimentalAccess.Paths;
				Assert.NotEmpty( paths );
				PdfRectangle[] boxes = paths.Select( p => p.GetBoundingRectangle().Value ).ToArray();
				double left = boxes.Min( b => b.Left ), right = boxes.Max( b => b.Right );
				double bottom = boxes.Min( b => b.Bottom ), top = boxes.Max( b => b.Top );
				// The 0.1-point slack allows for rounding in the written coordinates.
				Assert.InRange( left, 35.9, 576.1 );
				Assert.InRange( right, 35.9, 576.1 );
				Assert.InRange( bottom, 35.9, 756.1 );
				// The drawing is 100 by 60: it fills the width and touches the top margin.
				Assert.Equal( 540, right - left, 0 );
				Assert.Equal( 756, top, 0 );
				// Single fails if no stroked path or more than one is pure red.
				var line = paths.Single( p => p.IsStroked && p.StrokeColor.ToRGBValues() == ( 1, 0, 0 ) );
				// 0.5 mm is 1.417 points.
				Assert.Equal( 50 * 72 / 2540.0, (double)line.LineWidth, 2 );
				Assert.Contains( paths, p => p.IsStroked && p.StrokeColor.ToRGBValues() == ( 0, 0, 1 ) );
			}
		}

		private static XDocument WriteSvg( bool background, bool layerGroups )
		{
			// As CadLibConv does: A4 in tenths of a millimetre, 20 mm margins, Y down.
			DxfModel model = CreateModel();
			Bounds3D bounds = GetBounds( model );
			// Y runs down here, so the bottom-left target corner is (200, 2770) and the top-right
			// one is (1900, 200). The width sets the scale: 17 gives 1700 by 1020, which fits the
			// 2570 height.
			Matrix4D transform = DxfUtil.GetScaleTransform( bounds.Corner1, bounds.Corner2, new Point3D( bounds.Center.X, bounds.Corner2.Y, 0 ),
				new Point3D( 200, 2770, 0 ), new Point3D( 1900, 200, 0 ), new Point3D( 1050, 200, 0 ) );
			MemoryStream stream = new MemoryStream();
			new SvgExporter( stream, PaperSizes.GetPaperSize( PaperKind.A4 ) )
			{
				LineWidth = 2,
				WriteBackgroundRectangle = background,
				ExportCadLayersAsSvgGroups = layerGroups
			}.Draw( model, GraphicsConfig.WhiteBackgroundCorrectForBackColor, transform );
			// Writing leaves the stream at its end, so it is rewound before loading.
			stream.Position = 0;
			return XDocument.Load( stream );
		}

		/// <summary>
		/// SVG elements are in this namespace, so unqualified names would match nothing.
		/// </summary>
		private static readonly XNamespace Svg = "http://www.w3.org/2000/svg";

		[Fact]
		public void SvgHasOnePathAnEntityInsideThePageAndNoBackgroundWhenOff()
		{
			XDocument svg = WriteSvg( false, false );
			Assert.Equal( "0 0 2100.58 2969.26", (string)svg.Root.Attribute( "viewBox" ) );
			Assert.Empty( svg.Descendants( Svg + "rect" ) );
			XElement[] paths = svg.Descendants( Svg + "path" ).ToArray();
			Assert.Equal( 2, paths.Length );
			// The paths follow the entities' order: the red line first, then the blue circle.
			Assert.Equal( new[] { "#ff0000", "#0000ff" }, paths.Select( p => (string)p.Attribute( "stroke" ) ) );
			foreach ( XElement path in paths )
			{
				// Splitting on spaces and the path letters leaves only the coordinates, in x, y
				// pairs. They are parsed with the invariant culture to match the exporter's
				// decimal points.
				double[] numbers = ( (string)path.Attribute( "d" ) ).Split( ' ', 'M', 'L', 'C', 'Z' )
					.Where( s => s.Length > 0 ).Select( s => double.Parse( s, System.Globalization.CultureInfo.InvariantCulture ) ).ToArray();
				for ( int i = 0; i < numbers.Length; i += 2 )
				{
					Assert.InRange( numbers[i], 199.9, 1900.1 );
					Assert.InRange( numbers[i + 1], 199.9, 2770.1 );
				}
			}
		}

		[Fact]
		public void GetScaleTransformMapsTheBoundsCornersToThePageCorners()
		{
			// A 200 by 100 box onto a 400 by 200 page area whose Y runs down.
			Point3D from1 = new Point3D( 0, 0, 0 ), from2 = new Point3D( 200, 100, 0 ), fromCenter = new Point3D( 100, 50, 0 );
			Point3D to1 = new Point3D( 20, 280, 0 ), to2 = new Point3D( 420, 80, 0 ), toCenter = new Point3D( 220, 180, 0 );
			// Both ratios are 2 (400 / 200 and 200 / 100). Y is mirrored: from1 (0, 0) maps to
			// (20, 280), and from2 (200, 100) maps to (420, 80).
			Matrix4D transform = DxfUtil.GetScaleTransform( from1, from2, fromCenter, to1, to2, toCenter, out double scale );
			Assert.Equal( 2, scale, 9 );
			Assert.Equal( to1, transform.Transform( from1 ) );
			Assert.Equal( to2, transform.Transform( from2 ) );
			// The overload without the scale output must give the same matrix.
			Assert.Equal( transform, DxfUtil.GetScaleTransform( from1, from2, fromCenter, to1, to2, toCenter ) );
		}
	}
}
