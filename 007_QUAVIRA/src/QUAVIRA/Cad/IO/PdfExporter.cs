using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using PdfFilters;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Drawing;
using QUAVIRA.Math;
using QUAVIRA.Pdf;
using FillMode = QUAVIRA.Math.Geometry.FillMode;

namespace QUAVIRA.Cad.IO
{
	/// <summary>
	/// Writes a model to a PDF document, one page a <see cref="DrawPage(DxfModel, GraphicsConfig, Matrix4D, PaperSize)"/>
	/// call, the entities drawn as paths with their colours and line weights.
	/// <see cref="EndDocument"/> finishes the file.
	/// </summary>
	public class PdfExporter
	{
		/// <summary>
		/// PDF points (1/72 inch) per hundredth of a millimetre, the unit of line weights.
		/// </summary>
		private const double PointsPerLineWeightUnit = 72.0 / 2540.0;

		/// <summary>
		/// Starts a document written to <paramref name="stream"/>.
		/// </summary>
		public PdfExporter( Stream stream )
		{
			sink_ = new PdfStreamWriter( stream );
			output_ = new ExtendedPdfOutput( sink_ );
			// The second line's bytes above 127 mark the file as binary to transfer programs.
			output_.Write( "%PDF-1.4\n%\u00e2\u00e3\u00cf\u00d3\n" );
			WriteObject( catalog_, new DictionaryObject().Add( "Type", new PdfName( "Catalog" ) ).Add( "Pages", pages_.Reference ) );
		}

		/// <summary>
		/// Adds a page of <paramref name="paperSize"/> showing the model space of
		/// <paramref name="model"/>; <paramref name="transform"/> maps model coordinates to the
		/// page's, in points from its lower left corner.
		/// </summary>
		public void DrawPage( DxfModel model, GraphicsConfig config, Matrix4D transform, PaperSize paperSize )
		{
			DrawPage( model, model.ModelLayout, null, config, transform, PointsPerLineWeightUnit, paperSize );
		}

		/// <summary>
		/// Adds a page of <paramref name="paperSize"/> showing <paramref name="layout"/> of
		/// <paramref name="model"/>, a paper space layout with model space seen through
		/// <paramref name="viewports"/> (all of its viewports when null); <paramref name="transform"/>
		/// maps layout coordinates to the page's, in points from its lower left corner, by
		/// <paramref name="scale"/> points a layout unit, which line weights on paper follow.
		/// </summary>
		public void DrawPage( DxfModel model, GraphicsConfig config, Matrix4D transform, double scale, DxfLayout layout, ICollection<DxfViewport> viewports, PaperSize paperSize )
		{
			layout = layout ?? model.ModelLayout;
			double lineWeightScale = layout.PaperSpace ? scale * layout.GetLineWeightUnitsToLayoutUnits() : PointsPerLineWeightUnit;
			DrawPage( model, layout, viewports, config, transform, lineWeightScale, paperSize );
		}

		/// <summary>
		/// Writes the page tree, the document information and the cross reference table. The
		/// stream is left open.
		/// </summary>
		public void EndDocument()
		{
			StringBuilder kids = new StringBuilder( "[" );
			foreach ( IndirectObject page in pageList_ )
				kids.Append( ' ' ).Append( page.Reference.Value );
			WriteObject( pages_, new DictionaryObject().Add( "Type", new PdfName( "Pages" ) )
				.Add( "Kids", new Literal( kids.Append( " ]" ).ToString() ) )
				.Add( "Count", new Literal( pageList_.Count.ToString() ) ) );
			IndirectObject info = NewObject();
			WriteObject( info, new DictionaryObject().Add( "Producer", new Literal( "(QUAVIRA)" ) ).Add( "CreationDate", new PdfDate( DateTime.Now ) ) );

			List<ObjectOffsetEntry> entries = new List<ObjectOffsetEntry>( sink_.Objects );
			entries.Sort( ( a, b ) => a.IndirectObject.Number.CompareTo( b.IndirectObject.Number ) );
			long xref = sink_.Position;
			StringBuilder table = new StringBuilder();
			table.Append( "xref\n0 " ).Append( entries.Count + 1 ).Append( "\n0000000000 65535 f \n" );
			foreach ( ObjectOffsetEntry entry in entries )
				table.Append( entry.Offset.ToString( "0000000000" ) ).Append( " 00000 n \n" );
			table.Append( PdfConstants.TrailerKeyword ).Append( "\n<< /Size " ).Append( entries.Count + 1 )
				.Append( " /Root " ).Append( catalog_.Reference.Value ).Append( " /Info " ).Append( info.Reference.Value ).Append( " >>\n" )
				.Append( PdfConstants.StartXrefKeyword ).Append( '\n' ).Append( xref ).Append( '\n' )
				.Append( PdfConstants.EndOfFileMarker ).Append( '\n' );
			output_.Write( table.ToString() );
		}

		private void DrawPage( DxfModel model, DxfLayout layout, ICollection<DxfViewport> viewports, GraphicsConfig config, Matrix4D transform, double lineWeightScale, PaperSize paperSize )
		{
			// Paper sizes are in hundredths of an inch.
			double width = paperSize.Width * 0.72;
			double height = paperSize.Height * 0.72;
			PageDrawer drawer = new PageDrawer( this, config.DisplayLineWeight ? lineWeightScale : 0 );
			drawer.Draw( model, layout, viewports, config, transform, width, height );

			IndirectObject contents = NewObject();
			WriteStream( contents, new DictionaryObject(), Encoding.ASCII.GetBytes( drawer.Content.ToString() ) );
			IndirectObject page = NewObject();
			WriteObject( page, new DictionaryObject().Add( "Type", new PdfName( "Page" ) ).Add( "Parent", pages_.Reference )
				.Add( "MediaBox", new Literal( "[0 0 " + VectorDrawer2D.FormatNumber( width ) + " " + VectorDrawer2D.FormatNumber( height ) + "]" ) )
				.Add( "Resources", new DictionaryObject().Add( "XObject", drawer.Images ) ).Add( "Contents", contents.Reference ) );
			pageList_.Add( page );
		}

		/// <summary>
		/// Writes <paramref name="image"/> as an image object of 8 bit RGB samples, without its
		/// transparency.
		/// </summary>
		private IndirectObject WriteImage( Image image )
		{
			byte[] samples;
			using ( Bitmap bitmap = new Bitmap( image ) )
			{
				BitmapData data = bitmap.LockBits( new Rectangle( 0, 0, bitmap.Width, bitmap.Height ), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb );
				byte[] argb = new byte[data.Stride * bitmap.Height];
				Marshal.Copy( data.Scan0, argb, 0, argb.Length );
				bitmap.UnlockBits( data );
				samples = new byte[3 * bitmap.Width * bitmap.Height];
				int i = 0;
				for ( int y = 0; y < bitmap.Height; y++ )
				{
					// Each pixel is B, G, R, A in memory.
					for ( int x = y * data.Stride, end = x + 4 * bitmap.Width; x < end; x += 4 )
					{
						samples[i++] = argb[x + 2];
						samples[i++] = argb[x + 1];
						samples[i++] = argb[x];
					}
				}
			}
			IndirectObject obj = NewObject();
			WriteStream( obj, new DictionaryObject().Add( "Type", new PdfName( "XObject" ) ).Add( "Subtype", new PdfName( "Image" ) )
				.Add( "Width", new Literal( image.Width.ToString() ) ).Add( "Height", new Literal( image.Height.ToString() ) )
				.Add( "ColorSpace", new PdfName( "DeviceRGB" ) ).Add( "BitsPerComponent", new Literal( "8" ) ), samples );
			return obj;
		}

		private IndirectObject NewObject()
		{
			return new IndirectObject( nextNumber_++ );
		}

		private void WriteObject( IndirectObject obj, IPdfObject value )
		{
			obj.Value = value;
			sink_.Objects.Add( new ObjectOffsetEntry( obj, sink_.Position ) );
			output_.Write( obj.Number + " " + obj.Generation + " obj\n" );
			value.Write( output_ );
			output_.Write( "\nendobj\n" );
		}

		/// <summary>
		/// Writes a stream object of <paramref name="data"/>, compressed when the writer uses
		/// filters, its <paramref name="dictionary"/> given the filter and the length.
		/// </summary>
		private void WriteStream( IndirectObject obj, DictionaryObject dictionary, byte[] data )
		{
			ByteBuffer buffer = new ByteBuffer( data );
			if ( sink_.UseFilters )
			{
				buffer = filter_.Encode( buffer );
				dictionary.Add( "Filter", filter_.Name );
			}
			dictionary.Add( "Length", new Literal( buffer.Length.ToString() ) );
			obj.Value = dictionary;
			sink_.Objects.Add( new ObjectOffsetEntry( obj, sink_.Position ) );
			output_.Write( obj.Number + " " + obj.Generation + " obj\n" );
			dictionary.Write( output_ );
			output_.Write( "\nstream\n" );
			sink_.Write( buffer.Data, 0, buffer.Length );
			output_.Write( "\nendstream\nendobj\n" );
		}

		/// <summary>
		/// Writes the page's content stream: path construction and painting operators.
		/// </summary>
		private class PageDrawer : VectorDrawer2D
		{
			/// <param name="lineWeightScale">Points a line weight unit; 0 draws every line as
			/// thin as the device allows.</param>
			public PageDrawer( PdfExporter exporter, double lineWeightScale )
			{
				exporter_ = exporter;
				lineWeightScale_ = lineWeightScale;
				// Round line ends and joins.
				Content.Append( "1 J 1 j\n" );
			}

			public StringBuilder Content { get; } = new StringBuilder();

			/// <summary>
			/// The images drawn, by their names in the content.
			/// </summary>
			public DictionaryObject Images { get; } = new DictionaryObject();

			protected override void BeginPath( bool fill, FillMode fillMode )
			{
				fill_ = fill;
				evenOdd_ = fillMode == FillMode.Alternate;
				string color = FormatNumber( Color.R / 255.0 ) + " " + FormatNumber( Color.G / 255.0 ) + " " + FormatNumber( Color.B / 255.0 );
				if ( fill && color != fillColor_ )
				{
					fillColor_ = color;
					Content.Append( color ).Append( " rg\n" );
				}
				if ( !fill && color != strokeColor_ )
				{
					strokeColor_ = color;
					Content.Append( color ).Append( " RG\n" );
				}
				double width = LineWeight > 0 ? LineWeight * lineWeightScale_ : 0;
				if ( !fill && width != lineWidth_ )
				{
					lineWidth_ = width;
					Content.Append( FormatNumber( width ) ).Append( " w\n" );
				}
			}

			protected override void MoveTo( Point2D p )
			{
				Content.Append( FormatNumber( p.X ) ).Append( ' ' ).Append( FormatNumber( p.Y ) ).Append( " m\n" );
			}

			protected override void LineTo( Point2D p )
			{
				Content.Append( FormatNumber( p.X ) ).Append( ' ' ).Append( FormatNumber( p.Y ) ).Append( " l\n" );
			}

			protected override void CurveTo( Point2D c1, Point2D c2, Point2D p )
			{
				Content.Append( FormatNumber( c1.X ) ).Append( ' ' ).Append( FormatNumber( c1.Y ) ).Append( ' ' )
					.Append( FormatNumber( c2.X ) ).Append( ' ' ).Append( FormatNumber( c2.Y ) ).Append( ' ' )
					.Append( FormatNumber( p.X ) ).Append( ' ' ).Append( FormatNumber( p.Y ) ).Append( " c\n" );
			}

			protected override void ClosePath()
			{
				Content.Append( "h\n" );
			}

			protected override void EndPath()
			{
				Content.Append( !fill_ ? "S\n" : evenOdd_ ? "f*\n" : "f\n" );
			}

			protected override void DrawBitmap( Image image, Matrix4D unitToPage, IList<IList<Point2D>> clip )
			{
				string name = "Im" + ++imageCount_;
				Images.Add( name, exporter_.WriteImage( image ).Reference );
				Content.Append( "q\n" );
				if ( clip != null )
				{
					foreach ( IList<Point2D> contour in clip )
						AddContour( contour, true );
					Content.Append( "W n\n" );
				}
				Content.Append( FormatNumber( unitToPage.M00 ) ).Append( ' ' ).Append( FormatNumber( unitToPage.M10 ) ).Append( ' ' )
					.Append( FormatNumber( unitToPage.M01 ) ).Append( ' ' ).Append( FormatNumber( unitToPage.M11 ) ).Append( ' ' )
					.Append( FormatNumber( unitToPage.M03 ) ).Append( ' ' ).Append( FormatNumber( unitToPage.M13 ) ).Append( " cm\n/" )
					.Append( name ).Append( " Do\nQ\n" );
			}

			private readonly PdfExporter exporter_;
			private int imageCount_;
			private readonly double lineWeightScale_;
			private bool fill_;
			private bool evenOdd_;
			// The graphics state at the start of a page: black, lines 1 point wide.
			private string strokeColor_ = "0 0 0";
			private string fillColor_ = "0 0 0";
			private double lineWidth_ = 1;
		}

		/// <summary>
		/// A value written as it is given: numbers, arrays and strings made here.
		/// </summary>
		private class Literal : IPdfObject
		{
			public Literal( string text )
			{
				Value = text;
			}

			public string Value { get; }

			public void Write( ExtendedPdfOutput output )
			{
				output.Write( Value );
			}
		}

		/// <summary>
		/// A dictionary, its entries in the order they are added.
		/// </summary>
		private class DictionaryObject : IPdfObject
		{
			public DictionaryObject Add( string key, IPdfObject value )
			{
				entries_.Add( new KeyValuePair<PdfName, IPdfObject>( new PdfName( key ), value ) );
				return this;
			}

			public void Write( ExtendedPdfOutput output )
			{
				output.Write( "<<" );
				foreach ( KeyValuePair<PdfName, IPdfObject> entry in entries_ )
				{
					output.Write( " " );
					entry.Key.Write( output );
					output.Write( " " );
					entry.Value.Write( output );
				}
				output.Write( " >>" );
			}

			private readonly List<KeyValuePair<PdfName, IPdfObject>> entries_ = new List<KeyValuePair<PdfName, IPdfObject>>();
		}

		/// <summary>
		/// A numbered object of the file (generation 0).
		/// </summary>
		private class IndirectObject : IPdfIndirectObject
		{
			public IndirectObject( int number )
			{
				Number = number;
				Reference = new Literal( number + " 0 R" );
			}

			public int Generation { get; set; }

			public int Number { get; set; }

			public IPdfObject Value { get; set; }

			/// <summary>
			/// A reference to the object.
			/// </summary>
			public Literal Reference { get; }
		}

		private readonly IFilter filter_ = new FlateFilter();
		private readonly PdfStreamWriter sink_;
		private readonly ExtendedPdfOutput output_;
		private readonly IndirectObject catalog_ = new IndirectObject( 1 );
		private readonly IndirectObject pages_ = new IndirectObject( 2 );
		private readonly List<IndirectObject> pageList_ = new List<IndirectObject>();
		private int nextNumber_ = 3;
	}
}
