using QUAVIRA.Cad.Drawing.Wireframe;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Text;

namespace QUAVIRA.Cad.Drawing
{
	/// <summary>
	/// A drawer that can draw text as text (rather than as the shapes of its characters).
	/// </summary>
	public interface ITextChunkDrawer2D : IDrawer2D
	{
		/// <summary>
		/// Draws <paramref name="textChunk"/> of <paramref name="entity"/> in the current
		/// coordinate system of <paramref name="drawContext"/>.
		/// </summary>
		void DrawTextChunk( DrawableDrawContext drawContext, DxfEntity entity, TextChunk textChunk );
	}
}
