using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Security;
using System.Text;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.Model;
using QUAVIRA.Drawing;
using QUAVIRA.Math;
using FillMode = QUAVIRA.Math.Geometry.FillMode;

namespace QUAVIRA.Cad.IO
{
	/// <summary>
	/// Writes the model space of a model to an SVG document the size of a paper, one path an
	/// entity. Page coordinates are in tenths of a millimetre from the top left corner, Y down.
	/// </summary>
	public class SvgExporter
	{
		/// <summary>
		/// Creates an exporter writing to <paramref name="stream"/> a page of
		/// <paramref name="paperSize"/>.
		/// </summary>
		public SvgExporter( Stream stream, PaperSize paperSize )
		{
			stream_ = stream;
			paperSize_ = paperSize;
		}

		/// <summary>
		/// The width of the lines, in page units (tenths of a millimetre).
		/// </summary>
		public double LineWidth { get; set; } = 1;

		/// <summary>
		/// Whether the page is first filled with the background colour.
		/// </summary>
		public bool WriteBackgroundRectangle { get; set; } = true;

		/// <summary>
		/// Whether the paths of the entities of each layer are put in a group of the layer's name.
		/// </summary>
		public bool ExportCadLayersAsSvgGroups { get; set; } = true;

		/// <summary>
		/// Writes the document: the model space of <paramref name="model"/>, drawn with
		/// <paramref name="config"/>, mapped onto the page by <paramref name="transform"/>. The
		/// stream is left open.
		/// </summary>
		public void Draw( DxfModel model, GraphicsConfig config, Matrix4D transform )
		{
			// Paper sizes are in hundredths of an inch: times 2.54 gives tenths of a millimetre.
			double width = paperSize_.Width * 2.54;
			double height = paperSize_.Height * 2.54;
			PageDrawer drawer = new PageDrawer( ExportCadLayersAsSvgGroups );
			drawer.Draw( model, model.ModelLayout, null, config, transform, width, height );

			using ( StreamWriter writer = new StreamWriter( stream_, new UTF8Encoding( false ), 4096, true ) )
			{
				writer.NewLine = "\n";
				writer.WriteLine( "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"no\"?>" );
				writer.WriteLine( "<svg xmlns=\"http://www.w3.org/2000/svg\" xmlns:xlink=\"http://www.w3.org/1999/xlink\" version=\"1.1\" width=\"{0}mm\" height=\"{1}mm\" viewBox=\"0 0 {2} {3}\">",
					VectorDrawer2D.FormatNumber( width / 10 ), VectorDrawer2D.FormatNumber( height / 10 ),
					VectorDrawer2D.FormatNumber( width ), VectorDrawer2D.FormatNumber( height ) );
				if ( WriteBackgroundRectangle )
				{
					writer.WriteLine( "<rect x=\"0\" y=\"0\" width=\"{0}\" height=\"{1}\" fill=\"{2}\"/>",
						VectorDrawer2D.FormatNumber( width ), VectorDrawer2D.FormatNumber( height ), PageDrawer.ToHex( config.BackColor ) );
				}
				writer.WriteLine( "<g stroke-width=\"{0}\" stroke-linecap=\"round\" stroke-linejoin=\"round\">", VectorDrawer2D.FormatNumber( LineWidth ) );
				drawer.WriteTo( writer );
				writer.WriteLine( "</g>" );
				writer.WriteLine( "</svg>" );
			}
		}

		/// <summary>
		/// Collects the paths: one an entity, or more where its parts change colour or fill.
		/// </summary>
		private class PageDrawer : VectorDrawer2D
		{
			public PageDrawer( bool groupByLayer )
			{
				groupByLayer_ = groupByLayer;
			}

			public static string ToHex( ArgbColor color )
			{
				return "#" + color.R.ToString( "x2" ) + color.G.ToString( "x2" ) + color.B.ToString( "x2" );
			}

			/// <summary>
			/// Writes the paths, in groups by layer when asked.
			/// </summary>
			public void WriteTo( TextWriter writer )
			{
				foreach ( string layer in layers_ )
				{
					if ( groupByLayer_ )
						writer.WriteLine( "<g id=\"{0}\">", SecurityElement.Escape( layer ) );
					writer.Write( groups_[layer].ToString() );
					if ( groupByLayer_ )
						writer.WriteLine( "</g>" );
				}
			}

			protected override void OnEndEntity()
			{
				Flush();
			}

			protected override void BeginPath( bool fill, FillMode fillMode )
			{
				string style = fill
					? "fill=\"" + ToHex( Color ) + "\" fill-rule=\"" + ( fillMode == FillMode.Alternate ? "evenodd" : "nonzero" ) + "\" stroke=\"none\""
					: "fill=\"none\" stroke=\"" + ToHex( Color ) + "\"";
				if ( style != style_ )
				{
					Flush();
					style_ = style;
				}
			}

			protected override void MoveTo( Point2D p )
			{
				data_.Append( 'M' ).Append( FormatNumber( p.X ) ).Append( ' ' ).Append( FormatNumber( p.Y ) ).Append( ' ' );
			}

			protected override void LineTo( Point2D p )
			{
				data_.Append( 'L' ).Append( FormatNumber( p.X ) ).Append( ' ' ).Append( FormatNumber( p.Y ) ).Append( ' ' );
			}

			protected override void CurveTo( Point2D c1, Point2D c2, Point2D p )
			{
				data_.Append( 'C' ).Append( FormatNumber( c1.X ) ).Append( ' ' ).Append( FormatNumber( c1.Y ) ).Append( ' ' )
					.Append( FormatNumber( c2.X ) ).Append( ' ' ).Append( FormatNumber( c2.Y ) ).Append( ' ' )
					.Append( FormatNumber( p.X ) ).Append( ' ' ).Append( FormatNumber( p.Y ) ).Append( ' ' );
			}

			protected override void ClosePath()
			{
				data_.Append( "Z " );
			}

			/// <summary>
			/// Parts drawn outside any entity make a path each.
			/// </summary>
			protected override void EndPath()
			{
				if ( Entity == null )
					Flush();
			}

			/// <summary>
			/// The image as PNG data in an image element, in a clipped group when clipped.
			/// </summary>
			protected override void DrawBitmap( Image image, Matrix4D unitToPage, IList<IList<Point2D>> clip )
			{
				Flush();
				StringBuilder group = GetGroup();
				if ( clip != null )
				{
					foreach ( IList<Point2D> contour in clip )
						AddContour( contour, true );
					data_.Length--;
					string id = "clip" + ++clipCount_;
					group.Append( "<clipPath id=\"" ).Append( id ).Append( "\"><path d=\"" ).Append( data_ ).Append( "\"/></clipPath>\n" )
						.Append( "<g clip-path=\"url(#" ).Append( id ).Append( ")\">\n" );
					data_.Clear();
				}
				// The image element puts the top row at Y = 0 of the unit square.
				Matrix4D m = unitToPage * Transformation4D.Translation( 0, 1, 0 ) * Transformation4D.Scaling( 1, -1, 1 );
				string png;
				using ( MemoryStream stream = new MemoryStream() )
				{
					image.Save( stream, ImageFormat.Png );
					png = Convert.ToBase64String( stream.GetBuffer(), 0, (int)stream.Length );
				}
				group.Append( "<image width=\"1\" height=\"1\" preserveAspectRatio=\"none\" transform=\"matrix(" )
					.Append( FormatNumber( m.M00 ) ).Append( ' ' ).Append( FormatNumber( m.M10 ) ).Append( ' ' )
					.Append( FormatNumber( m.M01 ) ).Append( ' ' ).Append( FormatNumber( m.M11 ) ).Append( ' ' )
					.Append( FormatNumber( m.M03 ) ).Append( ' ' ).Append( FormatNumber( m.M13 ) )
					.Append( ")\" xlink:href=\"data:image/png;base64," ).Append( png ).Append( "\"/>\n" );
				if ( clip != null )
					group.Append( "</g>\n" );
			}

			private void Flush()
			{
				if ( data_.Length == 0 )
					return;
				data_.Length--;
				GetGroup().Append( "<path d=\"" ).Append( data_ ).Append( "\" " ).Append( style_ ).Append( "/>\n" );
				data_.Clear();
			}

			/// <summary>
			/// Where the current entity's paths go: its layer's group, or the only one.
			/// </summary>
			private StringBuilder GetGroup()
			{
				string layer = !groupByLayer_ ? "" : Entity != null && Entity.Layer != null ? Entity.Layer.Name : "0";
				if ( !groups_.TryGetValue( layer, out StringBuilder group ) )
				{
					group = new StringBuilder();
					groups_.Add( layer, group );
					layers_.Add( layer );
				}
				return group;
			}

			private readonly bool groupByLayer_;
			// The paths by layer (all under "" when not grouped by layer), the layers in the order
			// they first appear.
			private readonly Dictionary<string, StringBuilder> groups_ = new Dictionary<string, StringBuilder>();
			private readonly List<string> layers_ = new List<string>();
			private readonly StringBuilder data_ = new StringBuilder();
			private string style_;
			private int clipCount_;
		}

		private readonly Stream stream_;
		private readonly PaperSize paperSize_;
	}
}
