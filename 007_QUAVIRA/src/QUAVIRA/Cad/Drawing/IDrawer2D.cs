using System.Collections.Generic;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Drawing;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Drawing
{
	/// <summary>
	/// Where drawables draw to, in 2D device coordinates (a GDI+ surface, a selection test...).
	/// </summary>
	public interface IDrawer2D
	{
		/// <summary>
		/// The drawing of an entity's parts begins.
		/// </summary>
		void BeginEntity( IEntityDrawableInstance entityDrawableInstance );

		/// <summary>
		/// The drawing of the entity begun last ends.
		/// </summary>
		void EndEntity();

		/// <summary>
		/// The parts of a text follow.
		/// </summary>
		void BeginText();

		/// <summary>
		/// The parts of the text end.
		/// </summary>
		void EndText();

		/// <summary>
		/// Sets the colour.
		/// </summary>
		void SetColor( ArgbColor color );

		/// <summary>
		/// Sets the line weight, in hundredths of a millimetre.
		/// </summary>
		void SetLineWeight( short lineWeight );

		/// <summary>
		/// Sets the colour and the line weight.
		/// </summary>
		void Set( ArgbColor color, short lineWeight );

		/// <summary>
		/// Draws a dot as wide as the line weight.
		/// </summary>
		void DrawDot( Point2D position );

		/// <summary>
		/// Draws a dot one pixel wide.
		/// </summary>
		void DrawDotWithoutLineWeight( Point2D position );

		/// <summary>
		/// Draws a line.
		/// </summary>
		void DrawLine( Point2D p0, Point2D p1 );

		/// <summary>
		/// Draws lines through <paramref name="points"/>.
		/// </summary>
		void DrawLines( IList<Point2D> points, bool closed );

		/// <summary>
		/// Fills the polygon of <paramref name="points"/>.
		/// </summary>
		void FillLines( IList<Point2D> points );

		/// <summary>
		/// Fills the area of the contours of <paramref name="path"/>.
		/// </summary>
		void FillPath( IList<IList<Point2D>> path, FillMode fillMode );

		/// <summary>
		/// Draws (or fills, when it is filled) a shape with lines and Bézier curves.
		/// </summary>
		void DrawFlatBezierPath( IShape4D shape, Matrix4D transform );

		/// <summary>
		/// Draws a raster image clipped to <paramref name="clipPolygons"/>.
		/// </summary>
		void DrawImage( DxfRasterImage image, IList<Polygon2D> clipPolygons, Matrix4D transform );

		/// <summary>
		/// Draws an image made at the size needed by <paramref name="bitmapProvider"/>, clipped to
		/// <paramref name="clipPolygons"/>.
		/// </summary>
		void DrawScalableImage( IBitmapProvider bitmapProvider, Size2D size, IList<Polygon2D> clipPolygons, Matrix4D transform );
	}
}
