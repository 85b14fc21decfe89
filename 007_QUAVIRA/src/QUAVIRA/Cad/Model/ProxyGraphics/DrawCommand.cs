using QUAVIRA.Cad.Drawing.Wireframe;

namespace QUAVIRA.Cad.Model.ProxyGraphics
{
	/// <summary>
	/// A drawing command of a proxy graphics' geometry (a change of colour, layer or line type,
	/// a primitive); drawn in order, each acts on the draw context.
	/// </summary>
	public abstract class DrawCommand
	{
		/// <summary>
		/// Carries out the command in <paramref name="context"/>.
		/// </summary>
		public abstract void Draw( DrawableDrawContext context );
	}
}
