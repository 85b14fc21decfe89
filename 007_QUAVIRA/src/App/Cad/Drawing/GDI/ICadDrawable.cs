using QUAVIRA.Math;

namespace QUAVIRA.Cad.Drawing.GDI
{
	/// <summary>
	/// An item of a GDI drawing: rendered through GDI+ or the rasterizer, bounded, transformed.
	/// </summary>
	internal interface ICadDrawable
	{
		/// <summary>
		/// Draws through GDI+.
		/// </summary>
		void Render( GdiRenderState state );

		/// <summary>
		/// Draws through the rasterizer of <paramref name="context"/>.
		/// </summary>
		void Render( RasterContext context );

		/// <summary>
		/// Adds the item, transformed by <paramref name="transform"/>, to <paramref name="bounds"/>.
		/// </summary>
		void UpdateBounds( Bounds3D bounds, Matrix4D transform );

		/// <summary>
		/// Transforms the item in place.
		/// </summary>
		void Transform( ITransformer4D transformer, GraphicsConfig config );
	}
}
