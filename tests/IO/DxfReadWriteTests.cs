using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Math;
using Xunit;

namespace QUAVIRA.Tests.IO
{
	/// <summary>
	/// DXF reading and writing through the programs' calls: DxfReader.Read(path) (CadLibConv, the
	/// viewers, SoltaZo) and DxfWriter.Write(path, model) (CadLibConv).
	/// </summary>
	public class DxfReadWriteTests
	{
		/// <summary>
		/// A small drawing made by hand: a header with the version, a layer table with the layer
		/// "Walls", and a LINE, a CIRCLE and a TEXT on that layer.
		/// </summary>
		internal const string SmallDrawing =
			"  0\nSECTION\n  2\nHEADER\n  9\n$ACADVER\n  1\nAC1015\n  0\nENDSEC\n" +
			"  0\nSECTION\n  2\nTABLES\n" +
			"  0\nTABLE\n  2\nLAYER\n  5\n2\n 70\n1\n" +
			"  0\nLAYER\n  5\n10\n100\nAcDbSymbolTableRecord\n100\nAcDbLayerTableRecord\n  2\nWalls\n 70\n0\n 62\n1\n  6\nContinuous\n" +
			"  0\nENDTAB\n  0\nENDSEC\n" +
			"  0\nSECTION\n  2\nENTITIES\n" +
			"  0\nLINE\n  5\n20\n100\nAcDbEntity\n  8\nWalls\n100\nAcDbLine\n 10\n0.0\n 20\n0.0\n 30\n0.0\n 11\n10.0\n 21\n5.0\n 31\n0.0\n" +
			"  0\nCIRCLE\n  5\n21\n100\nAcDbEntity\n  8\nWalls\n100\nAcDbCircle\n 10\n2.0\n 20\n3.0\n 30\n0.0\n 40\n1.5\n" +
			"  0\nTEXT\n  5\n22\n100\nAcDbEntity\n  8\nWalls\n100\nAcDbText\n 10\n1.0\n 20\n1.0\n 30\n0.0\n 40\n2.5\n  1\nHello\n" +
			"  0\nENDSEC\n  0\nEOF\n";

		/// <summary>
		/// With no licence installed, Read refuses at its licence check, before any group of the
		/// file is read and before any of the reader's hidden names (StringLookup) is looked up.
		/// The refusal's own message is hidden too (StringTable), so the test tells the refusal by
		/// where it comes from.
		/// </summary>
		[Fact]
		public void Read_WithNoLicenceInstalled_RefusesAtTheLicenceCheck()
		{
			string path = Path.GetTempFileName();
			File.WriteAllText( path, SmallDrawing );
			try
			{
				Exception refusal = Record.Exception( () => DxfReader.Read( path ) );
				Assert.NotNull( refusal );
				string all = refusal.ToString();
				Assert.Contains( "LicenseChecker.EnsureLicensed", all );
				Assert.DoesNotContain( "StringLookup", all );
				Assert.DoesNotContain( "CommonGroupValues", all );
			}
			finally
			{
				File.Delete( path );
			}
		}

		/// <summary>
		/// A pattern line of angle, base point and offset only (a solid line) is written as those
		/// five fields, as PatternReader parses it: dash lengths, if any, follow from the sixth.
		/// </summary>
		[Fact]
		public void WritePatterns_LineWithoutDashes_WritesFiveFields()
		{
			DxfPattern pattern = new DxfPattern( "SOLIDLINES" );
			DxfPattern.Line line = new DxfPattern.Line();
			line.Offset = new Vector2D( 0, 0.125 );
			pattern.Lines.Add( line );
			StringWriter writer = new StringWriter();
			PatternWriter.WritePatterns( writer, new DxfPattern[] { pattern } );
			Assert.Equal( new[] { "*SOLIDLINES,", "0,0,0,0,0.125", "" }, writer.ToString().Split( new[] { writer.NewLine }, StringSplitOptions.None ) );
		}

		/// <summary>
		/// The web handler's drawing (a closed rectangle and two aligned dimensions): the writer
		/// sets itself up and gets to the header, where it stops at the first hidden section name.
		/// </summary>
		[Fact]
		public void Write_WebHandlersDrawing_GetsToTheHeader()
		{
			DxfModel model = new DxfModel();
			DxfLwPolyline rectangle = new DxfLwPolyline( new Point2D[] { new Point2D( 0, 0 ), new Point2D( 100, 0 ), new Point2D( 100, 40 ), new Point2D( 0, 40 ) } );
			rectangle.Closed = true;
			model.Entities.Add( rectangle );
			DxfDimension.Aligned dimension = new DxfDimension.Aligned( model.DefaultDimensionStyle );
			dimension.DimensionLineLocation = new Point3D( 150, 20, 0 );
			dimension.ExtensionLine1StartPoint = new Point3D( 100, 0, 0 );
			dimension.ExtensionLine2StartPoint = new Point3D( 100, 40, 0 );
			model.Entities.Add( dimension );
			string path = Path.GetTempFileName();
			try
			{
				Exception stop = Record.Exception( () => DxfWriter.Write( path, model ) );
				Assert.NotNull( stop );
				Assert.Contains( "DxfWriter.WriteHeader", stop.ToString() );
				Assert.Contains( "StringLookup", stop.ToString() );
			}
			finally
			{
				File.Delete( path );
			}
		}

		/// <summary>
		/// Table content read without a table style handle: its cells still get their content
		/// object once references are resolved.
		/// </summary>
		[Fact]
		public void TableContentWithoutStyleHandle_ResolvesCellContent()
		{
			DxfModel model = new DxfModel();
			DxfFileReader reader = new DxfFileReader( model, new DxfMessageCollection(), new ReadConfig() );
			DxfLine line = new DxfLine( new Point3D( 0, 0, 0 ), new Point3D( 1, 0, 0 ) );
			line.SetHandle( 0x40 );
			reader.RegisterObject( new ObjectBuilder2( line, new HandledObjectBuilder( line ) ) );
			DxfTableContent content = new DxfTableContent();
			TableContentBuilder builder = new TableContentBuilder( content );
			DxfTableCell cell = new DxfTableCell();
			builder.References.Add( new TableCellBuilder( cell ) { ContentHandle = 0x40 } );
			builder.ResolveReferences( reader );
			Assert.Same( line, cell.GeometryObject );
		}

		/// <summary>
		/// A table style with a cell style map, synced with the cell styles read for that map: the
		/// map holds the style's cell styles after the read ones replaced or joined them.
		/// </summary>
		[Fact]
		public void TableStyleWithCellStyleMap_MapHoldsTheSyncedCellStyles()
		{
			DxfFileReader reader = new DxfFileReader( new DxfModel(), new DxfMessageCollection(), new ReadConfig() );
			DxfTableStyle style = new DxfTableStyle( "Standard", false );
			style.CellStyles.Add( new DxfTableCellStyle() { Name = "Data" } );
			DxfCellStyleMap map = new DxfCellStyleMap();
			style.ExtensionDictionary = new DxfDictionary();
			style.ExtensionDictionary.Entries.Add( "CELLSTYLEMAP", map );
			CellStyleMapBuilder builder = new CellStyleMapBuilder( map );
			builder.AddCellStyle().Style.Name = "DATA";
			builder.AddCellStyle().Style.Name = "Title";
			builder.SyncCellStyles( reader, style );
			Assert.Equal( new[] { "DATA", "Title" }, style.CellStyles.ConvertAll( s => s.Name ) );
			Assert.Equal( style.CellStyles, map.CellStyles );
		}

		/// <summary>
		/// A date value stored in an XRecord is 8 bytes of seconds, and its size group says so.
		/// </summary>
		[Fact]
		public void DateValueInXRecord_AnnouncesTheSizeItWrites()
		{
			DxfValue value = new DxfValue();
			value.Format = DxfValueFormat.Create( ValueDataType.Date, ValueUnitType.None );
			value.SetValue( new DateTime( 1970, 1, 2, 0, 0, 0, DateTimeKind.Utc ) );
			DxfXRecord record = new DxfXRecord();
			value.WriteXRecord( record );
			byte[] bytes = (byte[])record.Values.Find( v => v.Code == 310 ).Value;
			Assert.Equal( bytes.Length, (int)record.Values.Find( v => v.Code == 92 ).Value );
		}

		/// <summary>
		/// A dimension association as a file holds it: the handle, the reactors and the owner come
		/// before the subclass marker, and are read as the object's own.
		/// </summary>
		[Fact]
		public void DimensionAssociationWithHandleReactorsAndOwnerBeforeItsMarker_IsRead()
		{
			DxfReader reader = ReaderOn(
				5, "1A", 102, "{ACAD_REACTORS", 330, 0x1BUL, 102, "}", 330, 0x1CUL,
				100, "AcDbDimAssoc", 330, 0x1BUL, 90, 0, 70, (short)1, 71, (short)0 );
			DxfDimensionAssociation association = new DxfDimensionAssociation();
			association.ReadDxf( reader, association.CreateBuilder( FileFormat.Dxf ) );
			Assert.Equal( 0x1AUL, association.Handle );
			Assert.True( association.IsTransSpace );
			Assert.Equal( "EOF", reader.CurrentToken.Value );
		}

		/// <summary>
		/// A model whose class list, as read from a file, holds the class of the DIMASSOC objects:
		/// a dimension association is written under that class, and no second one is added.
		/// </summary>
		[Fact]
		public void DimensionAssociationInAModelWithTheDimAssocClass_IsWrittenUnderThatClass()
		{
			DxfModel model = new DxfModel();
			DxfClass dimAssocClass = model.Classes.AddClass( "AcDbDimAssoc", "DIMASSOC", DwgVersion.Dwg1015, 0, ProxyFlags.None );
			int count = model.Classes.Count;
			Assert.Same( dimAssocClass, new DxfDimensionAssociation().GetDxfClass( model ) );
			Assert.Equal( count, model.Classes.Count );
		}

		/// <summary>
		/// An underlay definition as WriteDxfData writes it: the file name and the name right after
		/// the subclass marker.
		/// </summary>
		[Fact]
		public void UnderlayDefinitionAsItIsWritten_IsReadWithItsFileNameAndName()
		{
			DxfReader reader = ReaderOn( 100, "AcDbUnderlayDefinition", 1, "plan.pdf", 2, "Plan" );
			DxfUnderlayDefinition.Pdf definition = new DxfUnderlayDefinition.Pdf();
			definition.ReadDxf( reader, definition.CreateBuilder( FileFormat.Dxf ) );
			Assert.Equal( "plan.pdf", definition.Filename );
			Assert.Equal( "Plan", definition.Name );
			Assert.Equal( "EOF", reader.CurrentToken.Value );
		}

		/// <summary>
		/// An underlay definition as a file holds it: the handle and the owner come before the
		/// subclass marker, and are read as the object's own.
		/// </summary>
		[Fact]
		public void UnderlayDefinitionWithHandleAndOwnerBeforeItsMarker_IsRead()
		{
			DxfReader reader = ReaderOn( 5, "2A", 330, 0x2BUL, 100, "AcDbUnderlayDefinition", 1, "plan.pdf", 2, "Plan" );
			DxfUnderlayDefinition.Pdf definition = new DxfUnderlayDefinition.Pdf();
			definition.ReadDxf( reader, definition.CreateBuilder( FileFormat.Dxf ) );
			Assert.Equal( 0x2AUL, definition.Handle );
			Assert.Equal( "Plan", definition.Name );
		}

		/// <summary>
		/// A table cell with its own text style: its override flags carry the text style bit, as
		/// the style is written after them.
		/// </summary>
		[Fact]
		public void TableCellWithItsOwnTextStyle_FlagsTheTextStyleOverride()
		{
			TableCellProperties cell = new TableCellProperties();
			cell.TextStyle = new DxfTextStyle( "Notes", "arial.ttf" );
			MethodInfo computeCellFlags = typeof( DxfWriter ).GetMethod( "ComputeCellFlags", BindingFlags.NonPublic | BindingFlags.Static );
			Assert.Equal( 0x10u, (uint)computeCellFlags.Invoke( null, new object[] { cell } ) );
		}

		/// <summary>
		/// A reader standing on the first of the given groups (code, value, code, value, ...),
		/// followed by the group 0 of the next object.
		/// </summary>
		private static DxfReader ReaderOn( params object[] groups )
		{
			List<DxfXRecordValue> values = new List<DxfXRecordValue>();
			for ( int i = 0; i < groups.Length; i += 2 )
				values.Add( new DxfXRecordValue( (short)(int)groups[i], groups[i + 1] ) );
			DxfReader reader = (DxfReader)Activator.CreateInstance( typeof( DxfReader ), BindingFlags.NonPublic | BindingFlags.Instance, null,
				new object[] { new DxfModel(), new XRecordHandleReader( new GroupValue( 0, "EOF" ), values ) }, null );
			reader.AdvanceToken();
			return reader;
		}
	}
}
