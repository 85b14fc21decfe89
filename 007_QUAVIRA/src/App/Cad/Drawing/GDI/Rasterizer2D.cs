using System.Collections.Generic;
using System.Drawing;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Drawing.GDI
{
	/// <summary>
	/// Sets the pixels of a bitmap directly, without anti-aliasing or pen widths: one-pixel points,
	/// lines and shape outlines in device coordinates.
	/// </summary>
	internal class Rasterizer2D
	{
		public Rasterizer2D( Bitmap bitmap )
		{
			bitmap_ = bitmap;
		}

		/// <summary>
		/// Sets the pixel at (<paramref name="x"/>, <paramref name="y"/>) when it lies on the bitmap.
		/// </summary>
		public void DrawPoint( double x, double y, uint argb )
		{
			int px = (int)System.Math.Floor( x ), py = (int)System.Math.Floor( y );
			if ( px >= 0 && py >= 0 && px < bitmap_.Width && py < bitmap_.Height )
				bitmap_.SetPixel( px, py, Color.FromArgb( (int)argb ) );
		}

		/// <summary>
		/// Sets the pixels along the segment, one a step along its longer axis.
		/// </summary>
		public void DrawLineSegment( Point2D p0, Point2D p1, uint argb )
		{
			double dx = p1.X - p0.X, dy = p1.Y - p0.Y;
			int steps = (int)System.Math.Ceiling( System.Math.Max( System.Math.Abs( dx ), System.Math.Abs( dy ) ) );
			if ( steps == 0 )
			{
				DrawPoint( p0.X, p0.Y, argb );
				return;
			}
			for ( int i = 0; i <= steps; i++ )
				DrawPoint( p0.X + dx * i / steps, p0.Y + dy * i / steps, argb );
		}

		/// <summary>
		/// Draws the outline of <paramref name="shape"/>, flattened to a quarter pixel.
		/// </summary>
		public void DrawShape( IShape2D shape, uint argb )
		{
			IList<Polyline2D> polylines = ShapeTool.GetFlattened( shape, 0.25 );
			foreach ( Polyline2D polyline in polylines )
			{
				for ( int i = 1; i < polyline.Count; i++ )
					DrawLineSegment( polyline[i - 1], polyline[i], argb );
				if ( polyline.Closed && polyline.Count > 2 )
					DrawLineSegment( polyline[polyline.Count - 1], polyline[0], argb );
			}
		}

		private readonly Bitmap bitmap_;
	}
}
