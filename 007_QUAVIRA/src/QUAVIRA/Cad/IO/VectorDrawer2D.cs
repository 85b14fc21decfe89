using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.Drawing.Wireframe;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Drawing;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;
using FillMode = QUAVIRA.Math.Geometry.FillMode;

namespace QUAVIRA.Cad.IO
{
	/// <summary>
	/// The drawer of the PDF and SVG exporters: turns what the drawables draw (in device
	/// coordinates) into paths of moves, lines and Bézier curves, each stroked or filled with the
	/// current colour and line weight. Subclasses write the paths in their own syntax.
	/// </summary>
	internal abstract class VectorDrawer2D : IDrawer2D
	{
		/// <summary>
		/// The colour set last.
		/// </summary>
		protected ArgbColor Color { get; private set; } = ArgbColors.Black;

		/// <summary>
		/// The line weight set last, in hundredths of a millimetre.
		/// </summary>
		protected short LineWeight { get; private set; }

		/// <summary>
		/// The outermost entity being drawn (a block reference's parts belong to it), or null.
		/// </summary>
		protected DxfEntity Entity { get; private set; }

		/// <summary>
		/// Draws <paramref name="layout"/> of <paramref name="model"/> (model space for the model
		/// layout) onto a page of <paramref name="width"/> by <paramref name="height"/>, a paper
		/// space layout with model space shown through <paramref name="viewports"/> (all of its
		/// viewports when null); <paramref name="transform"/> maps to page coordinates.
		/// </summary>
		public void Draw( DxfModel model, DxfLayout layout, ICollection<DxfViewport> viewports, GraphicsConfig config, Matrix4D transform, double width, double height )
		{
			IDrawable drawable = ImageExporter.CreateDrawable( model, layout, viewports, config, Matrix4D.Identity );
			DrawableDrawContext boundsContext = new DrawableDrawContext( model, layout, config );
			boundsContext.SetTransforms( Matrix4D.Identity, Matrix4D.Identity, false );
			IDrawableInstance instance = DrawableUtil.CreateDrawableInstance( boundsContext, drawable );
			// As for bitmaps, the view clip coordinates are the unit square over the page.
			Matrix4D toUnitSquare = Transformation4D.GetScaleTransform( Point3D.Zero, new Point3D( width, height, 0 ),
				new Point3D( 0.5 * width, 0.5 * height, 0 ), Point3D.Zero, new Point3D( 1, 1, 0 ), new Point3D( 0.5, 0.5, 0 ), out _ );
			config_ = config;
			DrawableDrawContext drawContext = new DrawableDrawContext( model, layout, config );
			drawContext.SetTransforms( toUnitSquare * transform, toUnitSquare.GetInverse(), false );
			instance.Draw( drawContext, this, false );
		}

		public void BeginEntity( IEntityDrawableInstance entityDrawableInstance )
		{
			if ( entityDepth_++ == 0 )
			{
				Entity = entityDrawableInstance.EntityDrawable.Entity;
				OnBeginEntity();
			}
		}

		public void EndEntity()
		{
			if ( --entityDepth_ == 0 )
			{
				OnEndEntity();
				Entity = null;
			}
		}

		public void BeginText()
		{
		}

		public void EndText()
		{
		}

		public void SetColor( ArgbColor color )
		{
			Color = color;
		}

		public void SetLineWeight( short lineWeight )
		{
			LineWeight = lineWeight;
		}

		public void Set( ArgbColor color, short lineWeight )
		{
			Color = color;
			LineWeight = lineWeight;
		}

		/// <summary>
		/// A zero length line with round ends: a dot as wide as the line.
		/// </summary>
		public void DrawDot( Point2D position )
		{
			DrawLine( position, position );
		}

		public void DrawDotWithoutLineWeight( Point2D position )
		{
			short lineWeight = LineWeight;
			LineWeight = 0;
			DrawLine( position, position );
			LineWeight = lineWeight;
		}

		public void DrawLine( Point2D p0, Point2D p1 )
		{
			BeginPath( false, FillMode.Winding );
			MoveTo( p0 );
			LineTo( p1 );
			EndPath();
		}

		public void DrawLines( IList<Point2D> points, bool closed )
		{
			if ( points.Count == 0 )
				return;
			BeginPath( false, FillMode.Winding );
			AddContour( points, closed );
			EndPath();
		}

		public void FillLines( IList<Point2D> points )
		{
			if ( points.Count == 0 )
				return;
			BeginPath( true, FillMode.Winding );
			AddContour( points, true );
			EndPath();
		}

		public void FillPath( IList<IList<Point2D>> path, FillMode fillMode )
		{
			BeginPath( true, fillMode );
			foreach ( IList<Point2D> contour in path )
			{
				if ( contour.Count > 0 )
					AddContour( contour, true );
			}
			EndPath();
		}

		/// <summary>
		/// The shape's lines and curves as they are, through its GDI+ path.
		/// </summary>
		public void DrawFlatBezierPath( IShape4D shape, Matrix4D transform )
		{
			using ( GraphicsPath graphicsPath = shape.ToGraphicsPath( transform ) )
			{
				if ( graphicsPath.PointCount == 0 )
					return;
				PointF[] points = graphicsPath.PathPoints;
				byte[] types = graphicsPath.PathTypes;
				BeginPath( shape.IsFilled, graphicsPath.FillMode == System.Drawing.Drawing2D.FillMode.Alternate ? FillMode.Alternate : FillMode.Winding );
				for ( int i = 0; i < points.Length; i++ )
				{
					PathPointType type = (PathPointType)types[i] & PathPointType.PathTypeMask;
					if ( type == PathPointType.Start )
						MoveTo( ToPoint2D( points[i] ) );
					else if ( type == PathPointType.Bezier )
					{
						CurveTo( ToPoint2D( points[i] ), ToPoint2D( points[i + 1] ), ToPoint2D( points[i + 2] ) );
						i += 2;
					}
					else
						LineTo( ToPoint2D( points[i] ) );
					if ( ( types[i] & (byte)PathPointType.CloseSubpath ) != 0 )
						ClosePath();
				}
				EndPath();
			}
		}

		public void DrawImage( DxfRasterImage image, IList<Polygon2D> clipPolygons, Matrix4D transform )
		{
			IBitmap bitmap = image.ImageDef == null ? null : image.ImageDef.Bitmap;
			if ( bitmap != null && bitmap.Image != null )
				DrawBitmap( bitmap.Image, transform * Transformation4D.Scaling( bitmap.Width, bitmap.Height, 1 ), GetClipContours( clipPolygons, transform ) );
		}

		/// <summary>
		/// The image made with as many pixels as it is long on the page, the longer side at most
		/// <see cref="GraphicsConfig.MaxScalableImageSize"/>.
		/// </summary>
		public void DrawScalableImage( IBitmapProvider bitmapProvider, Size2D size, IList<Polygon2D> clipPolygons, Matrix4D transform )
		{
			if ( bitmapProvider == null )
				return;
			double lengthFactor = System.Math.Max( transform.Transform( Vector3D.XAxis ).GetLength(), transform.Transform( Vector3D.YAxis ).GetLength() );
			double longerSide = System.Math.Max( size.X, size.Y ) * lengthFactor;
			if ( longerSide <= 0 )
				return;
			double pixelsPerUnit = lengthFactor * System.Math.Min( 1, config_.MaxScalableImageSize / longerSide );
			System.Drawing.Size pixels = new System.Drawing.Size( System.Math.Max( 1, (int)System.Math.Round( size.X * pixelsPerUnit ) ), System.Math.Max( 1, (int)System.Math.Round( size.Y * pixelsPerUnit ) ) );
			using ( Bitmap bitmap = bitmapProvider.CreateBitmap( pixels ) )
			{
				if ( bitmap != null )
					DrawBitmap( bitmap, transform * Transformation4D.Scaling( size.X, size.Y, 1 ), GetClipContours( clipPolygons, transform ) );
			}
		}

		/// <summary>
		/// An outermost entity begins.
		/// </summary>
		protected virtual void OnBeginEntity()
		{
		}

		/// <summary>
		/// The outermost entity ends.
		/// </summary>
		protected virtual void OnEndEntity()
		{
		}

		/// <summary>
		/// A path begins, to be filled (by <paramref name="fillMode"/>) or stroked with the
		/// current colour and line weight.
		/// </summary>
		protected abstract void BeginPath( bool fill, FillMode fillMode );

		protected abstract void MoveTo( Point2D p );

		protected abstract void LineTo( Point2D p );

		protected abstract void CurveTo( Point2D c1, Point2D c2, Point2D p );

		protected abstract void ClosePath();

		/// <summary>
		/// The path begun last ends.
		/// </summary>
		protected abstract void EndPath();

		/// <summary>
		/// Draws <paramref name="image"/> onto the parallelogram that <paramref name="unitToPage"/>
		/// makes of the unit square, its top row at Y = 1, clipped to the contours of
		/// <paramref name="clip"/> (in page coordinates) unless it is null.
		/// </summary>
		protected abstract void DrawBitmap( Image image, Matrix4D unitToPage, IList<IList<Point2D>> clip );

		protected void AddContour( IList<Point2D> points, bool closed )
		{
			MoveTo( points[0] );
			for ( int i = 1; i < points.Count; i++ )
				LineTo( points[i] );
			if ( closed )
				ClosePath();
		}

		/// <summary>
		/// <paramref name="value"/> in the invariant culture, with at most 4 decimals.
		/// </summary>
		internal static string FormatNumber( double value )
		{
			string text = value.ToString( "0.####", CultureInfo.InvariantCulture );
			return text == "-0" ? "0" : text;
		}

		private static IList<IList<Point2D>> GetClipContours( IList<Polygon2D> clipPolygons, Matrix4D transform )
		{
			if ( clipPolygons == null || clipPolygons.Count == 0 )
				return null;
			List<IList<Point2D>> contours = new List<IList<Point2D>>();
			foreach ( Polygon2D polygon in clipPolygons )
			{
				List<Point2D> contour = new List<Point2D>( polygon.Count );
				foreach ( Point2D point in polygon )
					contour.Add( transform.TransformTo2D( point ) );
				if ( contour.Count > 0 )
					contours.Add( contour );
			}
			return contours;
		}

		private static Point2D ToPoint2D( PointF p )
		{
			return new Point2D( p.X, p.Y );
		}

		private int entityDepth_;
		private GraphicsConfig config_;
	}
}
