using QUAVIRA.Math;

namespace QUAVIRA.Cad.Drawing.GDI
{
	/// <summary>
	/// Primitive that draws nothing.
	/// </summary>
	internal class NullDrawable : ICadDrawable
	{
		/// <summary>
		/// The one and only NullDrawable.
		/// </summary>
		public static readonly NullDrawable Instance = new NullDrawable();

		private NullDrawable()
		{ }

		/// <inheritdoc />
		public void Render(GdiRenderState drawArgs)
		{}

		/// <inheritdoc />
		public void Render(RasterContext drawArgs)
		{}

		/// <summary>
		/// Grows the provided bounds to encompass this primitive's geometry.
		/// </summary>
		/// <param name="boundsInModel">Calculated extents of model(s) geometry are accumulated in this Bounds.</param>
		/// <param name="xform">The World->Model transformation.</param>
		public void UpdateBounds(Bounds3D boundsInModel, Matrix4D xform)
		{}

		/// <summary>
		/// Transform this primitive's geometry with the supplied transformer.
		/// </summary>
		/// <param name="transformer">Any transformer of math points.</param>
		/// <param name="gfxConfig">Graphics Config</param>
		public void Transform(ITransformer4D transformer, GraphicsConfig gfxConfig)
		{}
	}
}
