using System.Drawing;
using System.Drawing.Drawing2D;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Drawing.GDI
{
	/// <summary>
	/// A piece of geometry (a line, a point, a polyline) of a stroke or path item, which gives the
	/// colour and weight.
	/// </summary>
	internal interface IGeometryElement
	{
		/// <summary>
		/// Draws with the pen of <paramref name="style"/>.
		/// </summary>
		void Draw( Graphics graphics, StrokeStyle style, bool isSelected, Matrix4D transform, GdiRenderState state );

		/// <summary>
		/// Draws through <paramref name="rasterizer"/> in the colour of <paramref name="style"/>.
		/// </summary>
		void Draw( Graphics graphics, Rasterizer2D rasterizer, StrokeStyle style, bool isSelected, Matrix4D transform, GdiRenderState state );

		/// <summary>
		/// Adds itself to <paramref name="path"/>.
		/// </summary>
		void Draw( GraphicsPath path, bool isSelected, Matrix4D transform );

		/// <summary>
		/// Adds itself to <paramref name="path"/> and its device points to <paramref name="bounds"/>.
		/// </summary>
		void Draw( GraphicsPath path, bool isSelected, Matrix4D transform, Bounds2F bounds );

		/// <summary>
		/// Adds itself, transformed by <paramref name="transform"/>, to <paramref name="bounds"/>.
		/// </summary>
		void UpdateBounds( Bounds3D bounds, Matrix4D transform );

		/// <summary>
		/// Transforms itself in place.
		/// </summary>
		void Transform( ITransformer4D transformer );
	}
}
