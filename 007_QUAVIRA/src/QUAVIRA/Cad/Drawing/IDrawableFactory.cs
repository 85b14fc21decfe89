using QUAVIRA.Cad.Drawing.Wireframe;

namespace QUAVIRA.Cad.Drawing
{
	/// <summary>
	/// A drawable that makes the instances that draw it.
	/// </summary>
	public interface IDrawableFactory
	{
		/// <summary>
		/// Creates an instance drawing this drawable in <paramref name="drawContext"/>.
		/// </summary>
		IDrawableInstance CreateInstance( DrawableDrawContext drawContext );
	}
}
