namespace QUAVIRA.Cad.Drawing
{
	/// <summary>
	/// Something drawn once that can be drawn again to any wireframe graphics factory.
	/// </summary>
	public interface IWireframeDrawable2
	{
		/// <summary>
		/// Makes the calls on <paramref name="graphicsFactory"/> that drew this.
		/// </summary>
		void Draw( IWireframeGraphicsFactory2 graphicsFactory );
	}
}
