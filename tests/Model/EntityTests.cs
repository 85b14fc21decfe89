/*
 * Builds CAD entities in memory and checks their geometry. It tests a rectangle with two aligned
 * dimensions sized from the drawing and the measurements, display texts and blocks of the other
 * dimension kinds. It also tests how lines, circles, an insert with an attribute, and a helix move
 * under a transformation matrix. Every dimension test calls GenerateBlock before reading the
 * measurement, the display text or the block.
 */
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Math;
using Xunit;

namespace QUAVIRA.Tests.Model
{
	public class EntityTests
	{
		// The web handler's drawing (008_WebApplication/src/GenerateImage.ashx.cs, CreateDrawing)
		// for width 100 and height 40.
		private static DxfModel CreateWebHandlerDrawing( double width, double height, out DxfDimension.Aligned right, out DxfDimension.Aligned top )
		{
			DxfModel model = new DxfModel();
			DxfLwPolyline rectangle = new DxfLwPolyline( new[] { new Point2D( 0, 0 ), new Point2D( width, 0 ), new Point2D( width, height ), new Point2D( 0, height ) } );
			rectangle.Color = EntityColors.Green;
			rectangle.Closed = true;
			model.Entities.Add( rectangle );
			// The scale is a tenth of the larger side, 10 for 100 by 40. It sets the text height
			// and arrow size and places the dimension lines.
			double scale = System.Math.Max( width, height ) / 10;
			model.DefaultDimensionStyle.TextHeight = scale;
			model.DefaultDimensionStyle.DecimalPlaces = 1;
			model.DefaultDimensionStyle.ArrowSize = scale;
			model.DefaultDimensionStyle.ExtensionLineColor = QUAVIRA.Cad.Model.Colors.Gray;
			// Both dimensions are built on the model's default dimension style, set just above.
			right = new DxfDimension.Aligned( model.DefaultDimensionStyle );
			// The right dimension line sits 5 scale units right of the rectangle, at x = 150 for
			// 100 by 40. Its extension lines start at the two right-hand corners, so it measures
			// the height.
			right.DimensionLineLocation = new Point3D( width + 5 * scale, height / 2, 0 );
			right.ExtensionLine1StartPoint = new Point3D( width, 0, 0 );
			right.ExtensionLine2StartPoint = new Point3D( width, height, 0 );
			model.Entities.Add( right );
			top = new DxfDimension.Aligned( model.DefaultDimensionStyle );
			// The top dimension line sits 2 scale units above the top edge and spans the two top
			// corners, so it measures the width.
			top.DimensionLineLocation = new Point3D( width / 2, height + 2 * scale, 0 );
			top.ExtensionLine1StartPoint = new Point3D( 0, height, 0 );
			top.ExtensionLine2StartPoint = new Point3D( width, height, 0 );
			model.Entities.Add( top );
			return model;
		}

		[Fact]
		public void WebHandlerDrawingMeasures40And100WithOneDecimal()
		{
			// The out parameters hand back both dimensions so the test can generate their blocks.
			DxfModel model = CreateWebHandlerDrawing( 100, 40, out DxfDimension.Aligned right, out DxfDimension.Aligned top );
			Assert.Equal( 3, model.Entities.Count );
			DxfLwPolyline rectangle = (DxfLwPolyline)model.Entities[0];
			Assert.True( rectangle.Closed );
			Assert.Equal( 4, rectangle.Vertices.Count );

			right.GenerateBlock();
			top.GenerateBlock();
			// The measurement is the distance between the two extension line start points: 40 for
			// the right side, 100 for the top.
			Assert.Equal( 40, right.Measurement, 9 );
			Assert.Equal( 100, top.Measurement, 9 );
			// One decimal place from the style gives "40.0" and "100.0".
			Assert.Equal( "40.0", right.GetDisplayText() );
			Assert.Equal( "100.0", top.GetDisplayText() );

			// The block holds the measurement as its text.
			Assert.Contains( right.Block.Entities, e => e is DxfText t && t.Text == "40.0" || e is DxfMText m && m.Text.Contains( "40.0" ) );
			Assert.Contains( top.Block.Entities, e => e is DxfText t && t.Text == "100.0" || e is DxfMText m && m.Text.Contains( "100.0" ) );
		}

		[Fact]
		public void DimensionsOfTheOtherKindsMeasureAndMakeTheirBlocks()
		{
			DxfModel model = new DxfModel();
			model.DefaultDimensionStyle.DecimalPlaces = 1;
			model.DefaultDimensionStyle.AngularDimensionDecimalPlaces = 1;
			DxfDimension.Angular3Point angle = new DxfDimension.Angular3Point( model ) { AngleVertex = Point3D.Zero,
				ExtensionLine1StartPoint = new Point3D( 30, 0, 0 ), ExtensionLine2StartPoint = new Point3D( 20, 20, 0 ), DimensionLineArcPoint = new Point3D( 35, 10, 0 ) };
			angle.GenerateBlock();
			// From the origin, the rays to (30, 0) and (20, 20) are 45 degrees apart. The arc
			// point (35, 10) lies between them, so the inner angle pi/4 is measured.
			Assert.Equal( System.Math.PI / 4, angle.Measurement, 9 );
			// With one decimal for angles, the text is 45.0 followed by %%d, the DXF code for the
			// degree sign.
			Assert.Equal( "45.0%%d", angle.GetDisplayText() );
			Assert.Contains( angle.Block.Entities, e => e is DxfArc );
			// The arc point on the other side measures the outer angle.
			angle.DimensionLineArcPoint = new Point3D( -10, -10, 0 );
			angle.GenerateBlock();
			// (-10, -10) lies at 225 degrees, outside the 0 to 45 degree sector, so the other 315
			// degrees, 7 pi/4, is measured.
			Assert.Equal( 7 * System.Math.PI / 4, angle.Measurement, 9 );
			// Two lines meeting at (60, 0); the arc point picks the angle between their right-hand rays.
			DxfDimension.Angular4Point lines = new DxfDimension.Angular4Point( model ) { ExtensionLine1StartPoint = new Point3D( 50, 0, 0 ), ExtensionLine1EndPoint = new Point3D( 55, 0, 0 ),
				ExtensionLine2StartPoint = new Point3D( 70, 10, 0 ), ExtensionLine2EndPoint = new Point3D( 80, 20, 0 ), DimensionLineArcPoint = new Point3D( 80, 8, 0 ) };
			lines.GenerateBlock();
			// Seen from (60, 0), the arc point (80, 8) is at about 22 degrees, between the X axis
			// ray and the 45 degree ray, so pi/4 is measured.
			Assert.Equal( System.Math.PI / 4, lines.Measurement, 9 );
			DxfDimension.Radial radius = new DxfDimension.Radial( model ) { Center = new Point3D( 0, -40, 0 ), ArcLineIntersectionPoint = new Point3D( 6, -32, 0 ) };
			radius.GenerateBlock();
			// From (0, -40) to (6, -32) is sqrt(36 + 64) = 10, shown after the prefix R.
			Assert.Equal( "R10.0", radius.GetDisplayText() );
			DxfDimension.Diametric diameter = new DxfDimension.Diametric( model ) { ArcLineIntersectionPoint1 = new Point3D( 30, -40, 0 ), ArcLineIntersectionPoint2 = new Point3D( 50, -40, 0 ) };
			diameter.GenerateBlock();
			// The two points are 20 apart. The diameter is shown after %%c, the DXF code for the
			// diameter sign.
			Assert.Equal( "%%c20.0", diameter.GetDisplayText() );
			DxfDimension.Arc arc = new DxfDimension.Arc( model ) { Center = new Point3D( 80, -40, 0 ), ExtensionLine1StartPoint = new Point3D( 90, -40, 0 ),
				ExtensionLine2StartPoint = new Point3D( 80, -30, 0 ), DimensionLineArcPoint = new Point3D( 80 - 15, -40, 0 ) };
			arc.GenerateBlock();
			// The extension points lie at 0 and 90 degrees on radius 10. The arc point at 180
			// degrees picks the other three quarters: 0.75 * 2 * pi * 10 = 15 pi.
			Assert.Equal( 15 * System.Math.PI, arc.Measurement, 9 );
			DxfDimension.Ordinate ordinate = new DxfDimension.Ordinate( model ) { UcsOrigin = new Point3D( 0, -70, 0 ), FeaturePosition = new Point3D( 25, -65, 0 ), LeaderEndPoint = new Point3D( 25, -80, 0 ), ShowX = true };
			ordinate.GenerateBlock();
			// With ShowX, the text is the X distance from the UCS origin: 25 - 0 = 25.
			Assert.Equal( "25.0", ordinate.GetDisplayText() );
			// Each of these dimension blocks is expected to contain an MText entity.
			foreach ( DxfDimension dimension in new DxfDimension[] { angle, lines, radius, diameter, arc, ordinate } )
				Assert.Contains( dimension.Block.Entities, e => e is DxfMText );
		}

		// A rotation of 90 degrees about Z, then a move by (10, 20, 0).
		private static readonly Matrix4D RotateAndMove = new Matrix4D(
			0, -1, 0, 10,
			1, 0, 0, 20,
			0, 0, 1, 0,
			0, 0, 0, 1 );

		/// <summary>
		/// Compares coordinate by coordinate to 9 decimal places rather than exactly.
		/// </summary>
		private static void AssertNear( Point3D expected, Point3D actual )
		{
			Assert.Equal( expected.X, actual.X, 9 );
			Assert.Equal( expected.Y, actual.Y, 9 );
			Assert.Equal( expected.Z, actual.Z, 9 );
		}

		[Fact]
		public void TransformedLineLandsWhereTheMatrixPutsIt()
		{
			DxfLine line = new DxfLine( new Point3D( 1, 0, 0 ), new Point3D( 3, 2, 0 ) );
			line.TransformMe( new TransformConfig(), RotateAndMove );
			AssertNear( RotateAndMove.Transform( new Point3D( 1, 0, 0 ) ), line.Start );
			AssertNear( RotateAndMove.Transform( new Point3D( 3, 2, 0 ) ), line.End );
			// (1, 0, 0) rotates to (0, 1, 0) and moves to (10, 21, 0).
			AssertNear( new Point3D( 10, 21, 0 ), line.Start );
		}

		[Fact]
		public void TransformedCircleLandsWhereTheMatrixPutsIt()
		{
			DxfCircle circle = new DxfCircle( new Point3D( 5, 0, 0 ), 2 );
			Matrix4D scaleAndMove = new Matrix4D(
				3, 0, 0, 1,
				0, 3, 0, 1,
				0, 0, 3, 0,
				0, 0, 0, 1 );
			circle.TransformMe( new TransformConfig(), scaleAndMove );
			// Scaling by 3 takes (5, 0, 0) to (15, 0, 0), and the move by (1, 1, 0) gives (16, 1,
			// 0). The radius grows from 2 to 6.
			AssertNear( new Point3D( 16, 1, 0 ), circle.Center );
			Assert.Equal( 6, circle.Radius, 9 );

			// A rotation with a move changes no lengths, so the radius stays 6.
			circle.TransformMe( new TransformConfig(), RotateAndMove );
			AssertNear( RotateAndMove.Transform( new Point3D( 16, 1, 0 ) ), circle.Center );
			Assert.Equal( 6, circle.Radius, 9 );
		}

		[Fact]
		public void TransformedInsertLandsWhereTheMatrixPutsItAndItsAttributesFollow()
		{
			DxfModel model = new DxfModel();
			DxfBlock block = new DxfBlock( "B" );
			DxfAttributeDefinition definition = new DxfAttributeDefinition();
			definition.TagString = "TAG";
			definition.AlignmentPoint1 = new Point3D( 1, 2, 0 );
			block.Entities.Add( definition );
			model.Blocks.Add( block );

			DxfInsert insert = new DxfInsert( block, new Point3D( 10, 0, 0 ) );
			DxfAttribute attribute = new DxfAttribute();
			attribute.TagString = "TAG";
			attribute.Text = "value";
			// Where the block puts its definition: the insertion point plus the definition's place.
			attribute.AlignmentPoint1 = new Point3D( 11, 2, 0 );
			insert.Attributes.Add( attribute );
			model.Entities.Add( insert );

			insert.TransformMe( new TransformConfig(), RotateAndMove );
			// The insertion point moves to (10, 30, 0), and the insert takes the matrix's quarter
			// turn as its rotation.
			AssertNear( RotateAndMove.Transform( new Point3D( 10, 0, 0 ) ), insert.InsertionPoint );
			Assert.Equal( System.Math.PI / 2, insert.Rotation, 9 );
			// The attribute stays where the block's definition is, seen through the insert.
			AssertNear( RotateAndMove.Transform( new Point3D( 11, 2, 0 ) ), attribute.AlignmentPoint1 );
			// The attribute turns with the insert, so its rotation is pi/2 too.
			Assert.Equal( System.Math.PI / 2, attribute.Rotation, 9 );
			// The transform keeps the same block object rather than a new one.
			Assert.Same( block, insert.Block );
		}

		[Fact]
		public void TransformedHelixKeepsItsTurnHeight()
		{
			DxfHelix helix = new DxfHelix( Point3D.Zero, new Point3D( 2, 0, 0 ), Vector3D.ZAxis, 2, 4, 3, true );
			helix.TransformMe( new TransformConfig(), RotateAndMove );
			// The axis base point at the origin moves only by the matrix's translation, to (10,
			// 20, 0).
			AssertNear( new Point3D( 10, 20, 0 ), helix.AxisBasePoint );
			// The matrix has no scaling, so the turn height of 3 and the turn count of 4 stay the
			// same.
			Assert.Equal( 3, helix.TurnHeight, 9 );
			Assert.Equal( 4, helix.TurnCount, 9 );
		}
	}
}
